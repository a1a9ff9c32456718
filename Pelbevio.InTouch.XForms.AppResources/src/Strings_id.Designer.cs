namespace Pelbevio.InTouch.XForms.AppResources.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Strings_id {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings_id() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelbevio.InTouch.XForms.AppResources.Properties.Strings_id", global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(Strings_id)).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AddItem_Save {
            get {
                return ResourceManager.GetString("AddItem_Save", resourceCulture);
            }
        }
        
        public static string Alert_Cancel {
            get {
                return ResourceManager.GetString("Alert_Cancel", resourceCulture);
            }
        }

        public static string Alert_Settings {
            get {
                return ResourceManager.GetString("Alert_Settings", resourceCulture);
            }
        }
        
        public static string CancelAudioNo {
            get {
                return ResourceManager.GetString("CancelAudioNo", resourceCulture);
            }
        }

        public static string CancelAudioYes {
            get {
                return ResourceManager.GetString("CancelAudioYes", resourceCulture);
            }
        }
        
        public static string Checklist_Cancel {
            get {
                return ResourceManager.GetString("Checklist_Cancel", resourceCulture);
            }
        }

        public static string Checklist_Clear {
            get {
                return ResourceManager.GetString("Checklist_Clear", resourceCulture);
            }
        }
        
        public static string Checklist_Delete {
            get {
                return ResourceManager.GetString("Checklist_Delete", resourceCulture);
            }
        }

        public static string CompanyLogOn_ConnectionErrorMessage {
            get {
                return ResourceManager.GetString("CompanyLogOn_ConnectionErrorMessage", resourceCulture);
            }
        }
        
        public static string CompanyLogOn_Header {
            get {
                return ResourceManager.GetString("CompanyLogOn_Header", resourceCulture);
            }
        }

        public static string CompanyLogOn_LoginErrorMessage {
            get {
                return ResourceManager.GetString("CompanyLogOn_LoginErrorMessage", resourceCulture);
            }
        }

        public static string CompanyLogOn_LogonLabel {
            get {
                return ResourceManager.GetString("CompanyLogOn_LogonLabel", resourceCulture);
            }
        }
        
        public static string Connection_Error_No_Data {
            get {
                return ResourceManager.GetString("Connection_Error_No_Data", resourceCulture);
            }
        }
        
        public static string Dialog_Cancel {
            get {
                return ResourceManager.GetString("Dialog_Cancel", resourceCulture);
            }
        }

        public static string Dialog_DeclineTourMessage_Caption {
            get {
                return ResourceManager.GetString("Dialog_DeclineTourMessage_Caption", resourceCulture);
            }
        }
        
        public static string Dialog_DeclineTourMessage_Text {
            get {
                return ResourceManager.GetString("Dialog_DeclineTourMessage_Text", resourceCulture);
            }
        }

        public static string Dialog_Delete_Sscc_Command {
            get {
                return ResourceManager.GetString("Dialog_Delete_Sscc_Command", resourceCulture);
            }
        }

        public static string Dialog_FinishIncompleteTourMessage_Caption {
            get {
                return ResourceManager.GetString("Dialog_FinishIncompleteTourMessage_Caption", resourceCulture);
            }
        }
        
        public static string Dialog_FinishIncompleteTourMessage_Text {
            get {
                return ResourceManager.GetString("Dialog_FinishIncompleteTourMessage_Text", resourceCulture);
            }
        }
        
        public static string Dialog_FinishTourMessage_Caption {
            get {
                return ResourceManager.GetString("Dialog_FinishTourMessage_Caption", resourceCulture);
            }
        }
        
        public static string Dialog_FinishTourMessage_Text {
            get {
                return ResourceManager.GetString("Dialog_FinishTourMessage_Text", resourceCulture);
            }
        }
        
        public static string Dialog_No {
            get {
                return ResourceManager.GetString("Dialog_No", resourceCulture);
            }
        }
        
        public static string Dialog_Ok {
            get {
                return ResourceManager.GetString("Dialog_Ok", resourceCulture);
            }
        }

        public static string Dialog_ResetStationMessage_Caption {
            get {
                return ResourceManager.GetString("Dialog_ResetStationMessage_Caption", resourceCulture);
            }
        }
        
        public static string Dialog_ResetStationMessage_Text {
            get {
                return ResourceManager.GetString("Dialog_ResetStationMessage_Text", resourceCulture);
            }
        }

        public static string Dialog_ResetTourMessage_Caption {
            get {
                return ResourceManager.GetString("Dialog_ResetTourMessage_Caption", resourceCulture);
            }
        }
        
        public static string Dialog_ResetTourMessage_Text {
            get {
                return ResourceManager.GetString("Dialog_ResetTourMessage_Text", resourceCulture);
            }
        }
        
        public static string Dialog_Yes {
            get {
                return ResourceManager.GetString("Dialog_Yes", resourceCulture);
            }
        }
        
        public static string Document_Scanning_Edit {
            get {
                return ResourceManager.GetString("Document_Scanning_Edit", resourceCulture);
            }
        }

        public static string DrivingPeriodItem_SpanFormat {
            get {
                return ResourceManager.GetString("DrivingPeriodItem_SpanFormat", resourceCulture);
            }
        }
        
        public static string DrivingPeriodItem_SpanFormatWithDays {
            get {
                return ResourceManager.GetString("DrivingPeriodItem_SpanFormatWithDays", resourceCulture);
            }
        }
        
        public static string Edit_Position_Functions {
            get {
                return ResourceManager.GetString("Edit_Position_Functions", resourceCulture);
            }
        }
        
        public static string Functions_Camera {
            get {
                return ResourceManager.GetString("Functions_Camera", resourceCulture);
            }
        }

        public static string Functions_Checklist {
            get {
                return ResourceManager.GetString("Functions_Checklist", resourceCulture);
            }
        }
        
        public static string Functions_Edit_Position {
            get {
                return ResourceManager.GetString("Functions_Edit_Position", resourceCulture);
            }
        }
        
        public static string Functions_Gallery {
            get {
                return ResourceManager.GetString("Functions_Gallery", resourceCulture);
            }
        }

        public static string Functions_LoadingUnits {
            get {
                return ResourceManager.GetString("Functions_LoadingUnits", resourceCulture);
            }
        }
        
        public static string Functions_Problem {
            get {
                return ResourceManager.GetString("Functions_Problem", resourceCulture);
            }
        }
        
        public static string Functions_Report {
            get {
                return ResourceManager.GetString("Functions_Report", resourceCulture);
            }
        }

        public static string Functions_Reset {
            get {
                return ResourceManager.GetString("Functions_Reset", resourceCulture);
            }
        }

        public static string Functions_Signature {
            get {
                return ResourceManager.GetString("Functions_Signature", resourceCulture);
            }
        }
        
        public static string Functions_Status {
            get {
                return ResourceManager.GetString("Functions_Status", resourceCulture);
            }
        }

        public static string Gallery_Close {
            get {
                return ResourceManager.GetString("Gallery_Close", resourceCulture);
            }
        }
        
        public static string Gallery_Delete_Attachment {
            get {
                return ResourceManager.GetString("Gallery_Delete_Attachment", resourceCulture);
            }
        }

        public static string Image_Reset {
            get {
                return ResourceManager.GetString("Image_Reset", resourceCulture);
            }
        }
        
        public static string LogOn_DriverNumberLabel {
            get {
                return ResourceManager.GetString("LogOn_DriverNumberLabel", resourceCulture);
            }
        }

        public static string LogOn_DriverPinLabel {
            get {
                return ResourceManager.GetString("LogOn_DriverPinLabel", resourceCulture);
            }
        }

        public static string LogOn_LogonLabel {
            get {
                return ResourceManager.GetString("LogOn_LogonLabel", resourceCulture);
            }
        }

        public static string LogOn_VehicleIDLabel {
            get {
                return ResourceManager.GetString("LogOn_VehicleIDLabel", resourceCulture);
            }
        }

        public static string Master_Reject {
            get {
                return ResourceManager.GetString("Master_Reject", resourceCulture);
            }
        }

        public static string Menu_DriverLogoutConfimation {
            get {
                return ResourceManager.GetString("Menu_DriverLogoutConfimation", resourceCulture);
            }
        }
        
        public static string Menu_Messages {
            get {
                return ResourceManager.GetString("Menu_Messages", resourceCulture);
            }
        }

        public static string Menu_Settings {
            get {
                return ResourceManager.GetString("Menu_Settings", resourceCulture);
            }
        }
        
        public static string Menu_Tour {
            get {
                return ResourceManager.GetString("Menu_Tour", resourceCulture);
            }
        }
        
        public static string MessageList_CancelLockedAudioRecording {
            get {
                return ResourceManager.GetString("MessageList_CancelLockedAudioRecording", resourceCulture);
            }
        }
        
        public static string Navigation_AppName_GoogleMaps {
            get {
                return ResourceManager.GetString("Navigation_AppName_GoogleMaps", resourceCulture);
            }
        }

        public static string Notification_Barcode_Show {
            get {
                return ResourceManager.GetString("Notification_Barcode_Show", resourceCulture);
            }
        }

        public static string Notification_Geofence_Show {
            get {
                return ResourceManager.GetString("Notification_Geofence_Show", resourceCulture);
            }
        }

        public static string Notification_MessageTitle {
            get {
                return ResourceManager.GetString("Notification_MessageTitle", resourceCulture);
            }
        }

        public static string Notification_TourChanged {
            get {
                return ResourceManager.GetString("Notification_TourChanged", resourceCulture);
            }
        }

        public static string Notification_TourDeleted {
            get {
                return ResourceManager.GetString("Notification_TourDeleted", resourceCulture);
            }
        }

        public static string Notification_TourDetailsFrom {
            get {
                return ResourceManager.GetString("Notification_TourDetailsFrom", resourceCulture);
            }
        }

        public static string Notification_TourDetailsTo {
            get {
                return ResourceManager.GetString("Notification_TourDetailsTo", resourceCulture);
            }
        }

        public static string Notification_TourNew {
            get {
                return ResourceManager.GetString("Notification_TourNew", resourceCulture);
            }
        }

        public static string Options_Car {
            get {
                return ResourceManager.GetString("Options_Car", resourceCulture);
            }
        }
        
        public static string Options_Driver {
            get {
                return ResourceManager.GetString("Options_Driver", resourceCulture);
            }
        }
        
        public static string Options_LastGps {
            get {
                return ResourceManager.GetString("Options_LastGps", resourceCulture);
            }
        }
        
        public static string Options_LastSynch {
            get {
                return ResourceManager.GetString("Options_LastSynch", resourceCulture);
            }
        }
        
        public static string Options_LogOut {
            get {
                return ResourceManager.GetString("Options_LogOut", resourceCulture);
            }
        }
        
        public static string Options_Unknown_Driver {
            get {
                return ResourceManager.GetString("Options_Unknown_Driver", resourceCulture);
            }
        }

        public static string Options_Unknown_Vehicle {
            get {
                return ResourceManager.GetString("Options_Unknown_Vehicle", resourceCulture);
            }
        }
        
        public static string Options_Version {
            get {
                return ResourceManager.GetString("Options_Version", resourceCulture);
            }
        }
        
        public static string Position_Delete {
            get {
                return ResourceManager.GetString("Position_Delete", resourceCulture);
            }
        }
        
        public static string Position_Save {
            get {
                return ResourceManager.GetString("Position_Save", resourceCulture);
            }
        }

        public static string Scanning_Close {
            get {
                return ResourceManager.GetString("Scanning_Close", resourceCulture);
            }
        }

        public static string Signature_Clear {
            get {
                return ResourceManager.GetString("Signature_Clear", resourceCulture);
            }
        }
        
        public static string Signature_Close {
            get {
                return ResourceManager.GetString("Signature_Close", resourceCulture);
            }
        }
        
        public static string Signature_Edit {
            get {
                return ResourceManager.GetString("Signature_Edit", resourceCulture);
            }
        }
        
        public static string Signature_Reset {
            get {
                return ResourceManager.GetString("Signature_Reset", resourceCulture);
            }
        }
        
        public static string Signature_Save {
            get {
                return ResourceManager.GetString("Signature_Save", resourceCulture);
            }
        }

        public static string Station_No {
            get {
                return ResourceManager.GetString("Station_No", resourceCulture);
            }
        }

        public static string Station_Yes {
            get {
                return ResourceManager.GetString("Station_Yes", resourceCulture);
            }
        }

        public static string StationDetail_AssociatedLoadingStation {
            get {
                return ResourceManager.GetString("StationDetail_AssociatedLoadingStation", resourceCulture);
            }
        }
        
        public static string StationDetail_AssociatedUnloadingStation {
            get {
                return ResourceManager.GetString("StationDetail_AssociatedUnloadingStation", resourceCulture);
            }
        }
        
        public static string StationDetail_Contact {
            get {
                return ResourceManager.GetString("StationDetail_Contact", resourceCulture);
            }
        }

        public static string StationDetail_Details {
            get {
                return ResourceManager.GetString("StationDetail_Details", resourceCulture);
            }
        }
        
        public static string StationDetail_Functions {
            get {
                return ResourceManager.GetString("StationDetail_Functions", resourceCulture);
            }
        }

        public static string StationDetail_NavigationHeader {
            get {
                return ResourceManager.GetString("StationDetail_NavigationHeader", resourceCulture);
            }
        }
        
        public static string StationDetail_PositionDetails {
            get {
                return ResourceManager.GetString("StationDetail_PositionDetails", resourceCulture);
            }
        }
        
        public static string StationDetail_PositionDetailsNum {
            get {
                return ResourceManager.GetString("StationDetail_PositionDetailsNum", resourceCulture);
            }
        }
        
        public static string StationDetail_Target {
            get {
                return ResourceManager.GetString("StationDetail_Target", resourceCulture);
            }
        }
        
        public static string StationDetail_TargetNum {
            get {
                return ResourceManager.GetString("StationDetail_TargetNum", resourceCulture);
            }
        }
        
        public static string StationDetails_Label {
            get {
                return ResourceManager.GetString("StationDetails_Label", resourceCulture);
            }
        }

        public static string StationList_AcceptButton {
            get {
                return ResourceManager.GetString("StationList_AcceptButton", resourceCulture);
            }
        }
        
        public static string StationList_EndTourButton {
            get {
                return ResourceManager.GetString("StationList_EndTourButton", resourceCulture);
            }
        }

        public static string StationList_Order_Edit {
            get {
                return ResourceManager.GetString("StationList_Order_Edit", resourceCulture);
            }
        }
        
        public static string StationList_RejectButton {
            get {
                return ResourceManager.GetString("StationList_RejectButton", resourceCulture);
            }
        }

        public static string StationList_ResetButton {
            get {
                return ResourceManager.GetString("StationList_ResetButton", resourceCulture);
            }
        }
        
        public static string StationList_StartTourButton {
            get {
                return ResourceManager.GetString("StationList_StartTourButton", resourceCulture);
            }
        }

        public static string StationStatusView_Arrived {
            get {
                return ResourceManager.GetString("StationStatusView_Arrived", resourceCulture);
            }
        }
        
        public static string StationStatusView_Completed {
            get {
                return ResourceManager.GetString("StationStatusView_Completed", resourceCulture);
            }
        }
        
        public static string StationStatusView_Departed {
            get {
                return ResourceManager.GetString("StationStatusView_Departed", resourceCulture);
            }
        }

        public static string TemplatesList_Header {
            get {
                return ResourceManager.GetString("TemplatesList_Header", resourceCulture);
            }
        }
        
        public static string TourListItem_Active {
            get {
                return ResourceManager.GetString("TourListItem_Active", resourceCulture);
            }
        }

        public static string TourListItem_Changed {
            get {
                return ResourceManager.GetString("TourListItem_Changed", resourceCulture);
            }
        }
        
        public static string TourListItem_End {
            get {
                return ResourceManager.GetString("TourListItem_End", resourceCulture);
            }
        }

        public static string TourListItem_Start {
            get {
                return ResourceManager.GetString("TourListItem_Start", resourceCulture);
            }
        }

        public static string TourListItem_Tralier {
            get {
                return ResourceManager.GetString("TourListItem_Tralier", resourceCulture);
            }
        }
    }
}
