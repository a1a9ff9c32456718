#pragma warning disable 1591

namespace Pelbevio.InTouch.Presentation.Common {
	
	
	/// <summary>
	///  Fasada umożliwiająca dostęp do zasobów.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {

			static Resource() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			public Resource() {
			}
			
			public class Array {
				
				// aapt resource value: 0x7f040002
				public static int DrivingPeriodsArray = 2130968578;
				
				// aapt resource value: 0x7f040000
				public static int LoadingIcons = 2130968576;
				
				// aapt resource value: 0x7f040003
				public static int LoadingStationStatusArray = 2130968579;
				
				// aapt resource value: 0x7f040005
				public static int NavigationArray = 2130968581;
				
				// aapt resource value: 0x7f040006
				public static int StringType = 2130968582;
				
				// aapt resource value: 0x7f040001
				public static int UnloadingIcons = 2130968577;
				
				// aapt resource value: 0x7f040004
				public static int UnloadingStationStatusArray = 2130968580;
				
				static Array() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Array() {
				}
			}
			
			public class Attribute {
				
				// aapt resource value: 0x7f010001
				public static int shadow_button = 2130771969;
				
				// aapt resource value: 0x7f010000
				public static int shadow_button_details = 2130771968;
				
				// aapt resource value: 0x7f010002
				public static int top_border_drawable = 2130771970;
				
				static Attribute() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Attribute() {
				}
			}
			
			public class Color {
				
				// aapt resource value: 0x7f050000
				public static int blue = 2131034112;
				
				// aapt resource value: 0x7f050008
				public static int gray = 2131034120;
				
				// aapt resource value: 0x7f050005
				public static int green_button = 2131034117;
				
				// aapt resource value: 0x7f050001
				public static int header_line = 2131034113;
				
				// aapt resource value: 0x7f050009
				public static int red = 2131034121;
				
				// aapt resource value: 0x7f050006
				public static int red_button = 2131034118;
				
				// aapt resource value: 0x7f050002
				public static int separation_line = 2131034114;
				
				// aapt resource value: 0x7f050007
				public static int shadow = 2131034119;
				
				// aapt resource value: 0x7f050003
				public static int tourlistiteminfo_active = 2131034115;
				
				// aapt resource value: 0x7f050004
				public static int tourlistiteminfo_changed = 2131034116;
				
				static Color() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Color() {
				}
			}
			
			public class Drawable {
				
				// aapt resource value: 0x7f020087
				public static int Actionbar_DefaultColor = 2130837639;
				
				// aapt resource value: 0x7f020086
				public static int Actionbar_GpsProblemColor = 2130837638;
				
				// aapt resource value: 0x7f020085
				public static int Actionbar_OfflineColor = 2130837637;
				
				// aapt resource value: 0x7f020000
				public static int Abfahrt = 2130837504;
				
				// aapt resource value: 0x7f020001
				public static int Abfahrt_dark = 2130837505;
				
				// aapt resource value: 0x7f020002
				public static int AbmeldenLandscape = 2130837506;
				
				// aapt resource value: 0x7f020003
				public static int AbmeldenPortrait = 2130837507;
				
				// aapt resource value: 0x7f020004
				public static int acceptCircle = 2130837508;
				
				// aapt resource value: 0x7f020005
				public static int actionbararrow = 2130837509;
				
				// aapt resource value: 0x7f020006
				public static int ankunft = 2130837510;
				
				// aapt resource value: 0x7f020007
				public static int ankunft_dark = 2130837511;
				
				// aapt resource value: 0x7f020008
				public static int Arbeit = 2130837512;
				
				// aapt resource value: 0x7f020009
				public static int attachfile = 2130837513;
				
				// aapt resource value: 0x7f02000a
				public static int BeendenLandscape = 2130837514;
				
				// aapt resource value: 0x7f02000b
				public static int BeendenPortrait = 2130837515;
				
				// aapt resource value: 0x7f02000c
				public static int Beladen = 2130837516;
				
				// aapt resource value: 0x7f02000d
				public static int Beladen_dark = 2130837517;
				
				// aapt resource value: 0x7f02000e
				public static int BeladenBlau = 2130837518;
				
				// aapt resource value: 0x7f02000f
				public static int BeladenDunkelGrau = 2130837519;
				
				// aapt resource value: 0x7f020010
				public static int BeladenDunkelGruen = 2130837520;
				
				// aapt resource value: 0x7f020011
				public static int BeladenGruen = 2130837521;
				
				// aapt resource value: 0x7f020012
				public static int BeladenOrange = 2130837522;
				
				// aapt resource value: 0x7f020013
				public static int BeladenRot = 2130837523;
				
				// aapt resource value: 0x7f020014
				public static int BeladenSchwarz = 2130837524;
				
				// aapt resource value: 0x7f020015
				public static int BeladenViolet = 2130837525;
				
				// aapt resource value: 0x7f020016
				public static int Bereitschaft = 2130837526;
				
				// aapt resource value: 0x7f020017
				public static int BildAufnehmen = 2130837527;
				
				// aapt resource value: 0x7f020018
				public static int blueborder = 2130837528;
				
				// aapt resource value: 0x7f020019
				public static int bluegradientshape = 2130837529;
				
				// aapt resource value: 0x7f02001a
				public static int breakImage = 2130837530;
				
				// aapt resource value: 0x7f02001b
				public static int cancelCircle = 2130837531;
				
				// aapt resource value: 0x7f02001c
				public static int ChecklistenLandscape = 2130837532;
				
				// aapt resource value: 0x7f02001d
				public static int ChecklistenPortrait = 2130837533;
				
				// aapt resource value: 0x7f02001e
				public static int checklistgradient = 2130837534;
				
				// aapt resource value: 0x7f02001f
				public static int colapse = 2130837535;
				
				// aapt resource value: 0x7f020020
				public static int companylogoutgradient = 2130837536;
				
				// aapt resource value: 0x7f020021
				public static int ConectionProblem = 2130837537;
				
				// aapt resource value: 0x7f020022
				public static int ContentAttachment = 2130837538;
				
				// aapt resource value: 0x7f020023
				public static int date = 2130837539;
				
				// aapt resource value: 0x7f020024
				public static int Details = 2130837540;
				
				// aapt resource value: 0x7f020025
				public static int dragHandle = 2130837541;
				
				// aapt resource value: 0x7f020026
				public static int EinstellungenLandscape = 2130837542;
				
				// aapt resource value: 0x7f020027
				public static int EinstellungenPortrait = 2130837543;
				
				// aapt resource value: 0x7f020028
				public static int ende = 2130837544;
				
				// aapt resource value: 0x7f020029
				public static int ende_dark = 2130837545;
				
				// aapt resource value: 0x7f02002a
				public static int Entladen = 2130837546;
				
				// aapt resource value: 0x7f02002b
				public static int Entladen_dark = 2130837547;
				
				// aapt resource value: 0x7f02002c
				public static int EntladenBlau = 2130837548;
				
				// aapt resource value: 0x7f02002d
				public static int EntladenDunkelGrau = 2130837549;
				
				// aapt resource value: 0x7f02002e
				public static int EntladenDunkelGruen = 2130837550;
				
				// aapt resource value: 0x7f02002f
				public static int Entladengruen = 2130837551;
				
				// aapt resource value: 0x7f020030
				public static int EntladenOrange = 2130837552;
				
				// aapt resource value: 0x7f020031
				public static int EntladenRot = 2130837553;
				
				// aapt resource value: 0x7f020032
				public static int EntladenSchwarz = 2130837554;
				
				// aapt resource value: 0x7f020033
				public static int EntladenViolet = 2130837555;
				
				// aapt resource value: 0x7f020034
				public static int expand = 2130837556;
				
				// aapt resource value: 0x7f020035
				public static int Fahren = 2130837557;
				
				// aapt resource value: 0x7f020036
				public static int Formular = 2130837558;
				
				// aapt resource value: 0x7f020037
				public static int Galerie = 2130837559;
				
				// aapt resource value: 0x7f020038
				public static int Gewicht = 2130837560;
				
				// aapt resource value: 0x7f020039
				public static int gps = 2130837561;
				
				// aapt resource value: 0x7f02003a
				public static int GpsDeaktiviert = 2130837562;
				
				// aapt resource value: 0x7f02003b
				public static int GpsProblem = 2130837563;
				
				// aapt resource value: 0x7f02003c
				public static int GpsStatusleiste = 2130837564;
				
				// aapt resource value: 0x7f02003d
				public static int GpsSuchend = 2130837565;
				
				// aapt resource value: 0x7f02003e
				public static int GpsTemporaerNichtVerfuegbar = 2130837566;
				
				// aapt resource value: 0x7f02003f
				public static int green = 2130837567;
				
				// aapt resource value: 0x7f020040
				public static int green_dark = 2130837568;
				
				// aapt resource value: 0x7f020041
				public static int green_simple = 2130837569;
				
				// aapt resource value: 0x7f020042
				public static int greenborder = 2130837570;
				
				// aapt resource value: 0x7f020043
				public static int greenborder_dark = 2130837571;
				
				// aapt resource value: 0x7f020044
				public static int Hoch = 2130837572;
				
				// aapt resource value: 0x7f020045
				public static int intouch = 2130837573;
				
				// aapt resource value: 0x7f020046
				public static int inTOUCHactionbar = 2130837574;
				
				// aapt resource value: 0x7f020047
				public static int inTOUCHnotification = 2130837575;
				
				// aapt resource value: 0x7f020048
				public static int inTOUCHnotificationArea = 2130837576;
				
				// aapt resource value: 0x7f020049
				public static int inTOUCHnotificationMessage = 2130837577;
				
				// aapt resource value: 0x7f02004a
				public static int inTOUCHnotificationTour = 2130837578;
				
				// aapt resource value: 0x7f02004b
				public static int inTOUCHx512 = 2130837579;
				
				// aapt resource value: 0x7f02004c
				public static int lademittelrueckmeldung = 2130837580;
				
				// aapt resource value: 0x7f02004d
				public static int logo = 2130837581;
				
				// aapt resource value: 0x7f02004e
				public static int logoutgradient = 2130837582;
				
				// aapt resource value: 0x7f02004f
				public static int messagegradient = 2130837583;
				
				// aapt resource value: 0x7f020050
				public static int Nachricht = 2130837584;
				
				// aapt resource value: 0x7f020051
				public static int Nachricht_WearNotification = 2130837585;
				
				// aapt resource value: 0x7f020052
				public static int NachrichtenLandscape = 2130837586;
				
				// aapt resource value: 0x7f020053
				public static int NachrichtenPortrait = 2130837587;
				
				// aapt resource value: 0x7f020054
				public static int NachrichtStatusleiste = 2130837588;
				
				// aapt resource value: 0x7f020055
				public static int nextItem = 2130837589;
				
				// aapt resource value: 0x7f020056
				public static int Pause = 2130837590;
				
				// aapt resource value: 0x7f020057
				public static int PauseStation = 2130837591;
				
				// aapt resource value: 0x7f020058
				public static int previousItem = 2130837592;
				
				// aapt resource value: 0x7f020059
				public static int Problem = 2130837593;
				
				// aapt resource value: 0x7f02005a
				public static int progress_indeterminate_horizontal_holo = 2130837594;
				
				// aapt resource value: 0x7f02005b
				public static int progressbar_indeterminate_holo1 = 2130837595;
				
				// aapt resource value: 0x7f02005c
				public static int progressbar_indeterminate_holo2 = 2130837596;
				
				// aapt resource value: 0x7f02005d
				public static int progressbar_indeterminate_holo3 = 2130837597;
				
				// aapt resource value: 0x7f02005e
				public static int progressbar_indeterminate_holo4 = 2130837598;
				
				// aapt resource value: 0x7f02005f
				public static int progressbar_indeterminate_holo5 = 2130837599;
				
				// aapt resource value: 0x7f020060
				public static int progressbar_indeterminate_holo6 = 2130837600;
				
				// aapt resource value: 0x7f020061
				public static int progressbar_indeterminate_holo7 = 2130837601;
				
				// aapt resource value: 0x7f020062
				public static int progressbar_indeterminate_holo8 = 2130837602;
				
				// aapt resource value: 0x7f020063
				public static int quitgradient = 2130837603;
				
				// aapt resource value: 0x7f020064
				public static int red_simple = 2130837604;
				
				// aapt resource value: 0x7f020065
				public static int remove = 2130837605;
				
				// aapt resource value: 0x7f020066
				public static int rueckgabewert = 2130837606;
				
				// aapt resource value: 0x7f020067
				public static int Runter = 2130837607;
				
				// aapt resource value: 0x7f020068
				public static int Senden = 2130837608;
				
				// aapt resource value: 0x7f020069
				public static int settingsgradient = 2130837609;
				
				// aapt resource value: 0x7f02006a
				public static int Signature_Horizontal = 2130837610;
				
				// aapt resource value: 0x7f02006b
				public static int Signature_Vertical = 2130837611;
				
				// aapt resource value: 0x7f02006c
				public static int speechbubble_black_left = 2130837612;
				
				// aapt resource value: 0x7f02006d
				public static int speechbubble_black_right = 2130837613;
				
				// aapt resource value: 0x7f02006e
				public static int speechbubble_white_left = 2130837614;
				
				// aapt resource value: 0x7f02006f
				public static int speechbubble_white_right = 2130837615;
				
				// aapt resource value: 0x7f020070
				public static int splash_background = 2130837616;
				
				// aapt resource value: 0x7f020071
				public static int start = 2130837617;
				
				// aapt resource value: 0x7f020072
				public static int start_dark = 2130837618;
				
				// aapt resource value: 0x7f020073
				public static int TemplateSelect = 2130837619;
				
				// aapt resource value: 0x7f020074
				public static int time = 2130837620;
				
				// aapt resource value: 0x7f020075
				public static int topborderblack = 2130837621;
				
				// aapt resource value: 0x7f020076
				public static int topborderwhite = 2130837622;
				
				// aapt resource value: 0x7f020077
				public static int tour = 2130837623;
				
				// aapt resource value: 0x7f020078
				public static int tourgradient = 2130837624;
				
				// aapt resource value: 0x7f020079
				public static int TourLandscape = 2130837625;
				
				// aapt resource value: 0x7f02007a
				public static int TourPortrait = 2130837626;
				
				// aapt resource value: 0x7f02007b
				public static int Tourstatusleiste = 2130837627;
				
				// aapt resource value: 0x7f02007c
				public static int UnternehmensabmeldungLandscape = 2130837628;
				
				// aapt resource value: 0x7f02007d
				public static int UnternehmensabmeldungPortrait = 2130837629;
				
				// aapt resource value: 0x7f02007e
				public static int Unterschrift = 2130837630;
				
				// aapt resource value: 0x7f02007f
				public static int Verbindung = 2130837631;
				
				// aapt resource value: 0x7f020080
				public static int Verbindungsproblem = 2130837632;
				
				// aapt resource value: 0x7f020081
				public static int VerbindungStatusleiste = 2130837633;
				
				// aapt resource value: 0x7f020082
				public static int ViaStation = 2130837634;
				
				// aapt resource value: 0x7f020083
				public static int warnung = 2130837635;
				
				// aapt resource value: 0x7f020084
				public static int Zuruecksetzen = 2130837636;
				
				static Drawable() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Drawable() {
				}
			}
			
			public class Id {
				
				// aapt resource value: 0x7f090004
				public static int Barcode_Cancel = 2131296260;
				
				// aapt resource value: 0x7f090002
				public static int Barcode_Code = 2131296258;
				
				// aapt resource value: 0x7f090001
				public static int Barcode_Flash = 2131296257;
				
				// aapt resource value: 0x7f090005
				public static int Barcode_Message = 2131296261;
				
				// aapt resource value: 0x7f090006
				public static int Barcode_OK = 2131296262;
				
				// aapt resource value: 0x7f090000
				public static int Barcode_Title = 2131296256;
				
				// aapt resource value: 0x7f090009
				public static int ButtonTakePicture = 2131296265;
				
				// aapt resource value: 0x7f090008
				public static int CameraFragment = 2131296264;
				
				// aapt resource value: 0x7f09000a
				public static int CameraPreview = 2131296266;
				
				// aapt resource value: 0x7f090010
				public static int CheckListBooleanView_Designation = 2131296272;
				
				// aapt resource value: 0x7f090011
				public static int CheckListBooleanView_Value = 2131296273;
				
				// aapt resource value: 0x7f090012
				public static int CheckListComboView = 2131296274;
				
				// aapt resource value: 0x7f090013
				public static int CheckListComboView_Designation = 2131296275;
				
				// aapt resource value: 0x7f090014
				public static int CheckListComboView_Value = 2131296276;
				
				// aapt resource value: 0x7f090015
				public static int CheckListDateTimeView_Designation = 2131296277;
				
				// aapt resource value: 0x7f090017
				public static int CheckListDateTimeView_PickDate = 2131296279;
				
				// aapt resource value: 0x7f090018
				public static int CheckListDateTimeView_PickTime = 2131296280;
				
				// aapt resource value: 0x7f090016
				public static int CheckListDateTimeView_Value = 2131296278;
				
				// aapt resource value: 0x7f090019
				public static int CheckListImageView = 2131296281;
				
				// aapt resource value: 0x7f09001b
				public static int CheckListImageView_Count = 2131296283;
				
				// aapt resource value: 0x7f09001d
				public static int CheckListImageView_ExpandButton = 2131296285;
				
				// aapt resource value: 0x7f09001e
				public static int CheckListImageView_ImageList = 2131296286;
				
				// aapt resource value: 0x7f09001c
				public static int CheckListImageView_Size = 2131296284;
				
				// aapt resource value: 0x7f09001a
				public static int CheckListImageView_TakePicture = 2131296282;
				
				// aapt resource value: 0x7f09001f
				public static int CheckListSignatureView = 2131296287;
				
				// aapt resource value: 0x7f090020
				public static int CheckListSignatureView_Signature = 2131296288;
				
				// aapt resource value: 0x7f09000f
				public static int CheckListStringView = 2131296271;
				
				// aapt resource value: 0x7f090021
				public static int CheckListStringView_Designation = 2131296289;
				
				// aapt resource value: 0x7f090022
				public static int CheckListStringView_Value = 2131296290;
				
				// aapt resource value: 0x7f09000d
				public static int Checklist_Back = 2131296269;
				
				// aapt resource value: 0x7f09000c
				public static int Checklist_MainPanel = 2131296268;
				
				// aapt resource value: 0x7f09000e
				public static int Checklist_OK = 2131296270;
				
				// aapt resource value: 0x7f090023
				public static int CompanyLogOnView = 2131296291;
				
				// aapt resource value: 0x7f090028
				public static int CompanyLogOn_Close = 2131296296;
				
				// aapt resource value: 0x7f090026
				public static int CompanyLogOn_ErrorPanel = 2131296294;
				
				// aapt resource value: 0x7f090027
				public static int CompanyLogOn_ErrorText = 2131296295;
				
				// aapt resource value: 0x7f090029
				public static int CompanyLogOn_Logon = 2131296297;
				
				// aapt resource value: 0x7f090024
				public static int CompanyLogOn_companyID = 2131296292;
				
				// aapt resource value: 0x7f090025
				public static int CompanyLogOn_companyPin = 2131296293;
				
				// aapt resource value: 0x7f09000b
				public static int ControlsLayout = 2131296267;
				
				// aapt resource value: 0x7f090077
				public static int DialogFragment = 2131296375;
				
				// aapt resource value: 0x7f09002c
				public static int DrivingPeriodItem_CurrentPanel = 2131296300;
				
				// aapt resource value: 0x7f09002a
				public static int DrivingPeriodItem_Icon = 2131296298;
				
				// aapt resource value: 0x7f09002b
				public static int DrivingPeriodItem_Label = 2131296299;
				
				// aapt resource value: 0x7f09002e
				public static int DrivingPeriodItem_Period = 2131296302;
				
				// aapt resource value: 0x7f09002d
				public static int DrivingPeriodItem_Time = 2131296301;
				
				// aapt resource value: 0x7f090007
				public static int GpsConnectionMenuFragment = 2131296263;
				
				// aapt resource value: 0x7f090031
				public static int GridMenuFragment = 2131296305;
				
				// aapt resource value: 0x7f090036
				public static int GridMenu_Checklist = 2131296310;
				
				// aapt resource value: 0x7f090039
				public static int GridMenu_CompanyLogout = 2131296313;
				
				// aapt resource value: 0x7f090037
				public static int GridMenu_Logout1 = 2131296311;
				
				// aapt resource value: 0x7f090038
				public static int GridMenu_Logout2 = 2131296312;
				
				// aapt resource value: 0x7f090033
				public static int GridMenu_Messages = 2131296307;
				
				// aapt resource value: 0x7f09003a
				public static int GridMenu_Quit = 2131296314;
				
				// aapt resource value: 0x7f090035
				public static int GridMenu_QuitPanel = 2131296309;
				
				// aapt resource value: 0x7f090034
				public static int GridMenu_Settings = 2131296308;
				
				// aapt resource value: 0x7f090032
				public static int GridMenu_Tours = 2131296306;
				
				// aapt resource value: 0x7f09003b
				public static int LoadingUnitItem_Description = 2131296315;
				
				// aapt resource value: 0x7f09003d
				public static int LoadingUnitItem_Given = 2131296317;
				
				// aapt resource value: 0x7f09003c
				public static int LoadingUnitItem_Quantity = 2131296316;
				
				// aapt resource value: 0x7f09003e
				public static int LoadingUnitItem_Taken = 2131296318;
				
				// aapt resource value: 0x7f090041
				public static int LoadingUnits_Cancel = 2131296321;
				
				// aapt resource value: 0x7f09003f
				public static int LoadingUnits_EmptyList = 2131296319;
				
				// aapt resource value: 0x7f090040
				public static int LoadingUnits_ItemsList = 2131296320;
				
				// aapt resource value: 0x7f090042
				public static int LoadingUnits_OK = 2131296322;
				
				// aapt resource value: 0x7f090043
				public static int LogOnFragmentFrame = 2131296323;
				
				// aapt resource value: 0x7f090044
				public static int LogOnView = 2131296324;
				
				// aapt resource value: 0x7f090046
				public static int LogOn_DriverLogin = 2131296326;
				
				// aapt resource value: 0x7f090048
				public static int LogOn_ErrorPanel = 2131296328;
				
				// aapt resource value: 0x7f090049
				public static int LogOn_ErrorText = 2131296329;
				
				// aapt resource value: 0x7f090045
				public static int LogOn_VehicleLogin = 2131296325;
				
				// aapt resource value: 0x7f090047
				public static int LogOn_VehiclePin = 2131296327;
				
				// aapt resource value: 0x7f09004a
				public static int LogOn_back = 2131296330;
				
				// aapt resource value: 0x7f09004b
				public static int LogOn_logon = 2131296331;
				
				// aapt resource value: 0x7f0900e3
				public static int MenuEdit_Accept = 2131296483;
				
				// aapt resource value: 0x7f0900e4
				public static int MenuEdit_Cancel = 2131296484;
				
				// aapt resource value: 0x7f09004c
				public static int MenuFragment = 2131296332;
				
				// aapt resource value: 0x7f0900e2
				public static int MenuGroup_Edit = 2131296482;
				
				// aapt resource value: 0x7f0900d9
				public static int MenuGroup_Standard = 2131296473;
				
				// aapt resource value: 0x7f0900e1
				public static int Menu_ApplicationQuit = 2131296481;
				
				// aapt resource value: 0x7f0900dd
				public static int Menu_Checklists = 2131296477;
				
				// aapt resource value: 0x7f0900e0
				public static int Menu_CompanyLogout = 2131296480;
				
				// aapt resource value: 0x7f0900d6
				public static int Menu_ConnectionGpsProblem = 2131296470;
				
				// aapt resource value: 0x7f0900d7
				public static int Menu_DrivingPeriod = 2131296471;
				
				// aapt resource value: 0x7f0900da
				public static int Menu_Edit = 2131296474;
				
				// aapt resource value: 0x7f0900df
				public static int Menu_Logout = 2131296479;
				
				// aapt resource value: 0x7f0900dc
				public static int Menu_Messages = 2131296476;
				
				// aapt resource value: 0x7f0900de
				public static int Menu_Options = 2131296478;
				
				// aapt resource value: 0x7f0900d8
				public static int Menu_Refresh = 2131296472;
				
				// aapt resource value: 0x7f0900e7
				public static int Menu_StationStatus = 2131296487;
				
				// aapt resource value: 0x7f0900e8
				public static int Menu_TextSelection = 2131296488;
				
				// aapt resource value: 0x7f0900db
				public static int Menu_Tours = 2131296475;
				
				// aapt resource value: 0x7f090059
				public static int MessageListItem_Attachments = 2131296345;
				
				// aapt resource value: 0x7f090055
				public static int MessageListItem_SpeechBubble = 2131296341;
				
				// aapt resource value: 0x7f090057
				public static int MessageListitem_SenderDateTime = 2131296343;
				
				// aapt resource value: 0x7f090056
				public static int MessageListitem_SenderName = 2131296342;
				
				// aapt resource value: 0x7f090058
				public static int MessageListitem_Text = 2131296344;
				
				// aapt resource value: 0x7f090051
				public static int Message_AttachFileButton = 2131296337;
				
				// aapt resource value: 0x7f090052
				public static int Message_EditView = 2131296338;
				
				// aapt resource value: 0x7f090053
				public static int Message_EditViewAttachments = 2131296339;
				
				// aapt resource value: 0x7f090050
				public static int Message_EditViewLayout = 2131296336;
				
				// aapt resource value: 0x7f090054
				public static int Message_Send = 2131296340;
				
				// aapt resource value: 0x7f09004e
				public static int Message_SendPanel = 2131296334;
				
				// aapt resource value: 0x7f09004f
				public static int Message_TemplateButton = 2131296335;
				
				// aapt resource value: 0x7f09004d
				public static int Message_listView = 2131296333;
				
				// aapt resource value: 0x7f090064
				public static int Options_Auto = 2131296356;
				
				// aapt resource value: 0x7f090066
				public static int Options_CameraMode = 2131296358;
				
				// aapt resource value: 0x7f090062
				public static int Options_Day = 2131296354;
				
				// aapt resource value: 0x7f090065
				public static int Options_ForceCarMode = 2131296357;
				
				// aapt resource value: 0x7f090063
				public static int Options_Night = 2131296355;
				
				// aapt resource value: 0x7f090067
				public static int Options_PrivacyStatementText = 2131296359;
				
				// aapt resource value: 0x7f090061
				public static int Options_ThemeSelection = 2131296353;
				
				// aapt resource value: 0x7f09005a
				public static int Options_labelDriver = 2131296346;
				
				// aapt resource value: 0x7f09005e
				public static int Options_labelLastGps = 2131296350;
				
				// aapt resource value: 0x7f090060
				public static int Options_labelLastGpsLat = 2131296352;
				
				// aapt resource value: 0x7f09005f
				public static int Options_labelLastGpsLong = 2131296351;
				
				// aapt resource value: 0x7f09005d
				public static int Options_labelLastGsm = 2131296349;
				
				// aapt resource value: 0x7f09005b
				public static int Options_labelVehicle = 2131296347;
				
				// aapt resource value: 0x7f09005c
				public static int Options_labelVersion = 2131296348;
				
				// aapt resource value: 0x7f090069
				public static int PictureItem_NameLabel = 2131296361;
				
				// aapt resource value: 0x7f09006a
				public static int PictureItem_RemoveButton = 2131296362;
				
				// aapt resource value: 0x7f090068
				public static int PictureItem_SmallImage = 2131296360;
				
				// aapt resource value: 0x7f090076
				public static int ProblemSelectionFragment = 2131296374;
				
				// aapt resource value: 0x7f09006c
				public static int Progress_Progress = 2131296364;
				
				// aapt resource value: 0x7f09006b
				public static int Progress_Text = 2131296363;
				
				// aapt resource value: 0x7f09006f
				public static int Report_Clear = 2131296367;
				
				// aapt resource value: 0x7f090070
				public static int Report_Save = 2131296368;
				
				// aapt resource value: 0x7f09006e
				public static int Report_SignatureView = 2131296366;
				
				// aapt resource value: 0x7f09006d
				public static int Report_WebView = 2131296365;
				
				// aapt resource value: 0x7f090071
				public static int SeparationLineId = 2131296369;
				
				// aapt resource value: 0x7f090073
				public static int Signature_Clear = 2131296371;
				
				// aapt resource value: 0x7f090074
				public static int Signature_Save = 2131296372;
				
				// aapt resource value: 0x7f090072
				public static int Signature_SignatureView = 2131296370;
				
				// aapt resource value: 0x7f090093
				public static int StationDetail_Address = 2131296403;
				
				// aapt resource value: 0x7f09008c
				public static int StationDetail_Arrival = 2131296396;
				
				// aapt resource value: 0x7f09007b
				public static int StationDetail_AssociatedAddress = 2131296379;
				
				// aapt resource value: 0x7f09007c
				public static int StationDetail_AssociatedDate = 2131296380;
				
				// aapt resource value: 0x7f09009f
				public static int StationDetail_AssociatedStation = 2131296415;
				
				// aapt resource value: 0x7f09009e
				public static int StationDetail_AssociatedStationLabel = 2131296414;
				
				// aapt resource value: 0x7f09009d
				public static int StationDetail_AssociatedStationPanel = 2131296413;
				
				// aapt resource value: 0x7f09008b
				public static int StationDetail_ButtonPanel = 2131296395;
				
				// aapt resource value: 0x7f0900be
				public static int StationDetail_ButtonPanel2 = 2131296446;
				
				// aapt resource value: 0x7f090098
				public static int StationDetail_ContactCompany = 2131296408;
				
				// aapt resource value: 0x7f090096
				public static int StationDetail_ContactPanel = 2131296406;
				
				// aapt resource value: 0x7f090097
				public static int StationDetail_ContactPerson = 2131296407;
				
				// aapt resource value: 0x7f090099
				public static int StationDetail_ContactXml = 2131296409;
				
				// aapt resource value: 0x7f090094
				public static int StationDetail_Date = 2131296404;
				
				// aapt resource value: 0x7f09008f
				public static int StationDetail_Departure = 2131296399;
				
				// aapt resource value: 0x7f09009b
				public static int StationDetail_DetailsPanel = 2131296411;
				
				// aapt resource value: 0x7f090089
				public static int StationDetail_DocumentsList = 2131296393;
				
				// aapt resource value: 0x7f090090
				public static int StationDetail_Functions = 2131296400;
				
				// aapt resource value: 0x7f0900a8
				public static int StationDetail_GroupXml = 2131296424;
				
				// aapt resource value: 0x7f090088
				public static int StationDetail_IncomingPanel = 2131296392;
				
				// aapt resource value: 0x7f090095
				public static int StationDetail_InfoXml = 2131296405;
				
				// aapt resource value: 0x7f09009a
				public static int StationDetail_MainGroupPanel = 2131296410;
				
				// aapt resource value: 0x7f090080
				public static int StationDetail_OutgoingPanel = 2131296384;
				
				// aapt resource value: 0x7f0900a0
				public static int StationDetail_PositionDetailsPanel = 2131296416;
				
				// aapt resource value: 0x7f09008a
				public static int StationDetail_PositionList = 2131296394;
				
				// aapt resource value: 0x7f0900a1
				public static int StationDetail_PositionsHeader = 2131296417;
				
				// aapt resource value: 0x7f0900bc
				public static int StationDetail_Problem = 2131296444;
				
				// aapt resource value: 0x7f0900bd
				public static int StationDetail_Reset = 2131296445;
				
				// aapt resource value: 0x7f090085
				public static int StationDetail_StationPictures = 2131296389;
				
				// aapt resource value: 0x7f090084
				public static int StationDetail_StationPicturesPanel = 2131296388;
				
				// aapt resource value: 0x7f090086
				public static int StationDetail_StationPicturesStatus = 2131296390;
				
				// aapt resource value: 0x7f090082
				public static int StationDetail_StationSignature = 2131296386;
				
				// aapt resource value: 0x7f090081
				public static int StationDetail_StationSignaturePanel = 2131296385;
				
				// aapt resource value: 0x7f090083
				public static int StationDetail_StationSignatureStatus = 2131296387;
				
				// aapt resource value: 0x7f090092
				public static int StationDetail_TargetLabel = 2131296402;
				
				// aapt resource value: 0x7f090091
				public static int StationDetail_TargetPanel = 2131296401;
				
				// aapt resource value: 0x7f09009c
				public static int StationDetail_TourId = 2131296412;
				
				// aapt resource value: 0x7f090087
				public static int StationDetail_Weight = 2131296391;
				
				// aapt resource value: 0x7f09008e
				public static int StationDetail_WorkEnded = 2131296398;
				
				// aapt resource value: 0x7f09008d
				public static int StationDetail_WorkStarted = 2131296397;
				
				// aapt resource value: 0x7f09007a
				public static int StationDetailsAssocStation = 2131296378;
				
				// aapt resource value: 0x7f09007d
				public static int StationDetailsCarloDocumentView = 2131296381;
				
				// aapt resource value: 0x7f09007e
				public static int StationDetailsCarloDocument_FileName = 2131296382;
				
				// aapt resource value: 0x7f09007f
				public static int StationDetailsCarloDocument_FileSize = 2131296383;
				
				// aapt resource value: 0x7f090075
				public static int StationDetailsFragment = 2131296373;
				
				// aapt resource value: 0x7f0900a2
				public static int StationDetailsItem = 2131296418;
				
				// aapt resource value: 0x7f0900a6
				public static int StationDetailsItemGroup = 2131296422;
				
				// aapt resource value: 0x7f0900a7
				public static int StationDetailsItemGroup_Text = 2131296423;
				
				// aapt resource value: 0x7f0900a4
				public static int StationDetailsItem_LeftText = 2131296420;
				
				// aapt resource value: 0x7f0900a3
				public static int StationDetailsItem_Line = 2131296419;
				
				// aapt resource value: 0x7f0900a5
				public static int StationDetailsItem_RightText = 2131296421;
				
				// aapt resource value: 0x7f0900e6
				public static int StationDetails_Next = 2131296486;
				
				// aapt resource value: 0x7f0900e5
				public static int StationDetails_Prev = 2131296485;
				
				// aapt resource value: 0x7f0900a9
				public static int StationItem_CheckButton = 2131296425;
				
				// aapt resource value: 0x7f0900ac
				public static int StationItem_DescriptionLines = 2131296428;
				
				// aapt resource value: 0x7f0900aa
				public static int StationItem_DetailPanel = 2131296426;
				
				// aapt resource value: 0x7f0900b0
				public static int StationItem_DetailsButton = 2131296432;
				
				// aapt resource value: 0x7f0900b1
				public static int StationItem_DraggingButton = 2131296433;
				
				// aapt resource value: 0x7f0900ab
				public static int StationItem_HeaderLabel = 2131296427;
				
				// aapt resource value: 0x7f0900ad
				public static int StationItem_StatusLabel = 2131296429;
				
				// aapt resource value: 0x7f0900af
				public static int StationItem_TypeImage = 2131296431;
				
				// aapt resource value: 0x7f0900ae
				public static int StationItem_WasProblem = 2131296430;
				
				// aapt resource value: 0x7f0900bb
				public static int StationListFragment = 2131296443;
				
				// aapt resource value: 0x7f0900b5
				public static int StationList_AcceptButton = 2131296437;
				
				// aapt resource value: 0x7f0900b2
				public static int StationList_EndTourButton = 2131296434;
				
				// aapt resource value: 0x7f0900b4
				public static int StationList_ListHeader = 2131296436;
				
				// aapt resource value: 0x7f0900b3
				public static int StationList_ListView = 2131296435;
				
				// aapt resource value: 0x7f0900b6
				public static int StationList_RejectButton = 2131296438;
				
				// aapt resource value: 0x7f0900b8
				public static int StationList_ResetButton = 2131296440;
				
				// aapt resource value: 0x7f0900b7
				public static int StationList_StartTourButton = 2131296439;
				
				// aapt resource value: 0x7f0900b9
				public static int StationPictureItem_Image = 2131296441;
				
				// aapt resource value: 0x7f0900ba
				public static int StationPictures_GridView = 2131296442;
				
				// aapt resource value: 0x7f0900c1
				public static int SwapNumber1_Title = 2131296449;
				
				// aapt resource value: 0x7f0900c2
				public static int SwapNumber1_editValue = 2131296450;
				
				// aapt resource value: 0x7f0900c3
				public static int SwapNumber2_Title = 2131296451;
				
				// aapt resource value: 0x7f0900c4
				public static int SwapNumber2_editValue = 2131296452;
				
				// aapt resource value: 0x7f090079
				public static int SwapNumberFragment = 2131296377;
				
				// aapt resource value: 0x7f0900c5
				public static int SwapNumber_Back = 2131296453;
				
				// aapt resource value: 0x7f0900c6
				public static int SwapNumber_OK = 2131296454;
				
				// aapt resource value: 0x7f0900c0
				public static int SwapNumber_labelDescription = 2131296448;
				
				// aapt resource value: 0x7f0900bf
				public static int SwapNumber_labelTitle = 2131296447;
				
				// aapt resource value: 0x7f0900cf
				public static int TourListitem_Caption = 2131296463;
				
				// aapt resource value: 0x7f0900cc
				public static int TourListitem_EndDateLabel = 2131296460;
				
				// aapt resource value: 0x7f0900cb
				public static int TourListitem_EndDestiation = 2131296459;
				
				// aapt resource value: 0x7f0900ca
				public static int TourListitem_StartDateLabel = 2131296458;
				
				// aapt resource value: 0x7f0900c9
				public static int TourListitem_StartDestiation = 2131296457;
				
				// aapt resource value: 0x7f0900d0
				public static int TourListitem_TourInfo = 2131296464;
				
				// aapt resource value: 0x7f0900c7
				public static int TourListitem_TourNo = 2131296455;
				
				// aapt resource value: 0x7f0900c8
				public static int TourListitem_TourStatus = 2131296456;
				
				// aapt resource value: 0x7f0900ce
				public static int TourListitem_Trailer = 2131296462;
				
				// aapt resource value: 0x7f0900cd
				public static int TourListitem_TrailerPanel = 2131296461;
				
				// aapt resource value: 0x7f090078
				public static int WeightReturnFragment = 2131296376;
				
				// aapt resource value: 0x7f0900d4
				public static int WeightReturn_Back = 2131296468;
				
				// aapt resource value: 0x7f0900d5
				public static int WeightReturn_OK = 2131296469;
				
				// aapt resource value: 0x7f0900d3
				public static int WeightReturn_editValue = 2131296467;
				
				// aapt resource value: 0x7f0900d2
				public static int WeightReturn_labelDescription = 2131296466;
				
				// aapt resource value: 0x7f0900d1
				public static int WeightReturn_labelTitle = 2131296465;
				
				// aapt resource value: 0x7f09002f
				public static int icon = 2131296303;
				
				// aapt resource value: 0x7f090003
				public static int linearLayout2 = 2131296259;
				
				// aapt resource value: 0x7f090030
				public static int title = 2131296304;
				
				static Id() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Id() {
				}
			}
			
			public class Layout {
				
				// aapt resource value: 0x7f030000
				public static int Barcode = 2130903040;
				
				// aapt resource value: 0x7f030001
				public static int Camera = 2130903041;
				
				// aapt resource value: 0x7f030002
				public static int CameraControls = 2130903042;
				
				// aapt resource value: 0x7f030003
				public static int CameraPreview = 2130903043;
				
				// aapt resource value: 0x7f030004
				public static int Checklist = 2130903044;
				
				// aapt resource value: 0x7f030005
				public static int CheckListBooleanView = 2130903045;
				
				// aapt resource value: 0x7f030006
				public static int CheckListComboView = 2130903046;
				
				// aapt resource value: 0x7f030007
				public static int CheckListDateTimeView = 2130903047;
				
				// aapt resource value: 0x7f030008
				public static int CheckListImageView = 2130903048;
				
				// aapt resource value: 0x7f030009
				public static int CheckListSignatureView = 2130903049;
				
				// aapt resource value: 0x7f03000a
				public static int CheckListStringView = 2130903050;
				
				// aapt resource value: 0x7f03000b
				public static int CompanyLogOn = 2130903051;
				
				// aapt resource value: 0x7f03000c
				public static int DrivingPeriodAction = 2130903052;
				
				// aapt resource value: 0x7f03000d
				public static int DrivingPeriodItem = 2130903053;
				
				// aapt resource value: 0x7f03000e
				public static int FunctionsListItem = 2130903054;
				
				// aapt resource value: 0x7f03000f
				public static int GridMenuActivity = 2130903055;
				
				// aapt resource value: 0x7f030010
				public static int GridMenuLandscape = 2130903056;
				
				// aapt resource value: 0x7f030011
				public static int GridMenuPortrait = 2130903057;
				
				// aapt resource value: 0x7f030012
				public static int LoadingUnitItem = 2130903058;
				
				// aapt resource value: 0x7f030013
				public static int LoadingUnitsActivity = 2130903059;
				
				// aapt resource value: 0x7f030014
				public static int LoadingUnitsHeader = 2130903060;
				
				// aapt resource value: 0x7f030015
				public static int LogOnFragments = 2130903061;
				
				// aapt resource value: 0x7f030016
				public static int LogOnUiFragment = 2130903062;
				
				// aapt resource value: 0x7f030017
				public static int Message = 2130903063;
				
				// aapt resource value: 0x7f030018
				public static int MessageListItem = 2130903064;
				
				// aapt resource value: 0x7f030019
				public static int Options = 2130903065;
				
				// aapt resource value: 0x7f03001a
				public static int PictureItem = 2130903066;
				
				// aapt resource value: 0x7f03001b
				public static int PositionItem = 2130903067;
				
				// aapt resource value: 0x7f03001c
				public static int Progress = 2130903068;
				
				// aapt resource value: 0x7f03001d
				public static int Report = 2130903069;
				
				// aapt resource value: 0x7f03001e
				public static int SeparationLine = 2130903070;
				
				// aapt resource value: 0x7f03001f
				public static int SignatureActivity = 2130903071;
				
				// aapt resource value: 0x7f030020
				public static int StationDetails = 2130903072;
				
				// aapt resource value: 0x7f030021
				public static int StationDetailsAssocStation = 2130903073;
				
				// aapt resource value: 0x7f030022
				public static int StationDetailsCarloDocument = 2130903074;
				
				// aapt resource value: 0x7f030023
				public static int StationDetailsFooter = 2130903075;
				
				// aapt resource value: 0x7f030024
				public static int StationDetailsFragment = 2130903076;
				
				// aapt resource value: 0x7f030025
				public static int StationDetailsHeader = 2130903077;
				
				// aapt resource value: 0x7f030026
				public static int StationDetailsItem = 2130903078;
				
				// aapt resource value: 0x7f030027
				public static int StationDetailsItemGroup = 2130903079;
				
				// aapt resource value: 0x7f030028
				public static int StationItem = 2130903080;
				
				// aapt resource value: 0x7f030029
				public static int StationListFooter = 2130903081;
				
				// aapt resource value: 0x7f03002a
				public static int StationListFragment = 2130903082;
				
				// aapt resource value: 0x7f03002b
				public static int StationListHeader = 2130903083;
				
				// aapt resource value: 0x7f03002c
				public static int StationPictureItem = 2130903084;
				
				// aapt resource value: 0x7f03002d
				public static int StationPictures = 2130903085;
				
				// aapt resource value: 0x7f03002e
				public static int StationsLandscape = 2130903086;
				
				// aapt resource value: 0x7f03002f
				public static int StationsPortrait = 2130903087;
				
				// aapt resource value: 0x7f030030
				public static int StationStatusFragmentLand = 2130903088;
				
				// aapt resource value: 0x7f030031
				public static int StationStatusFragmentPort = 2130903089;
				
				// aapt resource value: 0x7f030032
				public static int SwapNumber = 2130903090;
				
				// aapt resource value: 0x7f030033
				public static int Tour = 2130903091;
				
				// aapt resource value: 0x7f030034
				public static int TourListitem = 2130903092;
				
				// aapt resource value: 0x7f030035
				public static int WeightReturn = 2130903093;
				
				static Layout() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Layout() {
				}
			}
			
			public class Menu {
				
				// aapt resource value: 0x7f080000
				public static int GpsConnectionMenu = 2131230720;
				
				// aapt resource value: 0x7f080001
				public static int GridMenu = 2131230721;
				
				// aapt resource value: 0x7f080002
				public static int MainMenu = 2131230722;
				
				// aapt resource value: 0x7f080003
				public static int StationDetailsMenuPortrait = 2131230723;
				
				// aapt resource value: 0x7f080004
				public static int StationListContextualMenu = 2131230724;
				
				// aapt resource value: 0x7f080005
				public static int TextSelectionMenu = 2131230725;
				
				static Menu() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Menu() {
				}
			}
			
			public class String {
				
				// aapt resource value: 0x7f060001
				public static int Application_DateTimeFormat = 2131099649;
				
				// aapt resource value: 0x7f060002
				public static int Application_TimeFormat = 2131099650;
				
				// aapt resource value: 0x7f060020
				public static int Camera_Label = 2131099680;
				
				// aapt resource value: 0x7f060022
				public static int Camera_NoCamera = 2131099682;
				
				// aapt resource value: 0x7f060021
				public static int Camera_PictureTaken = 2131099681;
				
				// aapt resource value: 0x7f06001f
				public static int Camera_TakePicture = 2131099679;
				
				// aapt resource value: 0x7f060033
				public static int CheckListImageView_CountInfoString = 2131099699;
				
				// aapt resource value: 0x7f060032
				public static int CheckListImageView_SizeInfoString = 2131099698;
				
				// aapt resource value: 0x7f060031
				public static int Checklist_Back = 2131099697;
				
				// aapt resource value: 0x7f06002f
				public static int Checklist_Label = 2131099695;
				
				// aapt resource value: 0x7f060030
				public static int Checklist_Ok = 2131099696;
				
				// aapt resource value: 0x7f060019
				public static int CompanyLogOn_CloseLabel = 2131099673;
				
				// aapt resource value: 0x7f060017
				public static int CompanyLogOn_CompanyIDLabel = 2131099671;
				
				// aapt resource value: 0x7f060018
				public static int CompanyLogOn_CompanyPinLabel = 2131099672;
				
				// aapt resource value: 0x7f06001c
				public static int CompanyLogOn_ConnectionErrorMessage = 2131099676;
				
				// aapt resource value: 0x7f060016
				public static int CompanyLogOn_Header = 2131099670;
				
				// aapt resource value: 0x7f06001b
				public static int CompanyLogOn_LoginErrorMessage = 2131099675;
				
				// aapt resource value: 0x7f06001a
				public static int CompanyLogOn_LogonLabel = 2131099674;
				
				// aapt resource value: 0x7f060070
				public static int ConnectionProblem_Details = 2131099760;
				
				// aapt resource value: 0x7f06006f
				public static int ConnectionProblem_Title = 2131099759;
				
				// aapt resource value: 0x7f06007c
				public static int Dialog_Cancel = 2131099772;
				
				// aapt resource value: 0x7f06007e
				public static int Dialog_DeclineTourMessage_Caption = 2131099774;
				
				// aapt resource value: 0x7f06007d
				public static int Dialog_DeclineTourMessage_Text = 2131099773;
				
				// aapt resource value: 0x7f060086
				public static int Dialog_FinishIncompleteTourMessage_Caption = 2131099782;
				
				// aapt resource value: 0x7f060085
				public static int Dialog_FinishIncompleteTourMessage_Text = 2131099781;
				
				// aapt resource value: 0x7f060084
				public static int Dialog_FinishTourMessage_Caption = 2131099780;
				
				// aapt resource value: 0x7f060083
				public static int Dialog_FinishTourMessage_Text = 2131099779;
				
				// aapt resource value: 0x7f06007a
				public static int Dialog_No = 2131099770;
				
				// aapt resource value: 0x7f06007b
				public static int Dialog_Ok = 2131099771;

				// aapt resource value: 0x7f060082
				public static int Dialog_ResetStationMessage_Caption = 2131099778;

				// aapt resource value: 0x7f060081
				public static int Dialog_ResetStationMessage_Text = 2131099777;

				// aapt resource value: 0x7f060080
				public static int Dialog_ResetTourMessage_Caption = 2131099776;
				
				// aapt resource value: 0x7f06007f
				public static int Dialog_ResetTourMessage_Text = 2131099775;
				
				public static int Dialog_Question_Accept_Message = 2131099935;
				
				public static int Dialog_Question_Accept_Title = 2131099936;
				
				public static int Dialog_Question_Activate_Message = 2131099937;
				
				public static int Dialog_Question_Activate_Title = 2131099938;
				
				public static int Dialog_Question_Cancel_Message = 2131099939;
				
				public static int Dialog_Question_Cancel_Title = 2131099940;
				
				public static int Dialog_Question_Discard_Message = 2131099941;
				
				public static int Dialog_Question_Discard_Title = 2131099942;
				
				public static int Dialog_Question_SavePosition_Message = 2131099943;
				
				public static int Dialog_Question_SavePosition_Title = 2131099944;
				
				// aapt resource value: 0x7f060079
				public static int Dialog_Yes = 2131099769;
				
				// aapt resource value: 0x7f06001e
				public static int DrivingPeriodItem_SpanFormat = 2131099678;
				
				// aapt resource value: 0x7f06001d
				public static int DrivingPeriodItem_SpanFormatWithDays = 2131099677;
				
				// aapt resource value: 0x7f060026
				public static int Functions_Camera = 2131099686;
				
				// aapt resource value: 0x7f06002b
				public static int Functions_Checklist = 2131099691;
				
				// aapt resource value: 0x7f060025
				public static int Functions_Gallery = 2131099685;
				
				// aapt resource value: 0x7f06002d
				public static int Functions_LoadingUnits = 2131099693;
				
				// aapt resource value: 0x7f06002c
				public static int Functions_Problem = 2131099692;
				
				// aapt resource value: 0x7f06002a
				public static int Functions_Report = 2131099690;
				
				// aapt resource value: 0x7f06002e
				public static int Functions_Return = 2131099694;
				
				// aapt resource value: 0x7f060027
				public static int Functions_Signature = 2131099687;
				
				// aapt resource value: 0x7f060029
				public static int Functions_SwapNumber = 2131099689;
				
				// aapt resource value: 0x7f060024
				public static int Functions_Title = 2131099684;
				
				// aapt resource value: 0x7f060028
				public static int Functions_Weight = 2131099688;
				
				// aapt resource value: 0x7f060072
				public static int GpsInfo_Off = 2131099762;
				
				// aapt resource value: 0x7f060074
				public static int GpsInfo_Started = 2131099764;
				
				// aapt resource value: 0x7f060071
				public static int GpsInfo_Title = 2131099761;
				
				// aapt resource value: 0x7f060073
				public static int GpsInfo_Unavailable = 2131099763;
				
				// aapt resource value: 0x7f0600ca
				public static int LoadingUnitHeader_Description = 2131099850;
				
				// aapt resource value: 0x7f0600cc
				public static int LoadingUnitHeader_Given = 2131099852;
				
				// aapt resource value: 0x7f0600cb
				public static int LoadingUnitHeader_Quantity = 2131099851;
				
				// aapt resource value: 0x7f0600cd
				public static int LoadingUnitHeader_Taken = 2131099853;
				
				// aapt resource value: 0x7f0600c8
				public static int LoadingUnits_Cancel = 2131099848;
				
				// aapt resource value: 0x7f0600c9
				public static int LoadingUnits_EmptyList = 2131099849;
				
				// aapt resource value: 0x7f0600c6
				public static int LoadingUnits_Label = 2131099846;
				
				// aapt resource value: 0x7f0600c7
				public static int LoadingUnits_OK = 2131099847;
				
				// aapt resource value: 0x7f060038
				public static int LogOn_BackLabel = 2131099704;
				
				// aapt resource value: 0x7f06003e
				public static int LogOn_ConnectionErrorMessage = 2131099710;
				
				// aapt resource value: 0x7f060036
				public static int LogOn_DriverNumberLabel = 2131099702;
				
				// aapt resource value: 0x7f060037
				public static int LogOn_DriverPinLabel = 2131099703;
				
				// aapt resource value: 0x7f060041
				public static int LogOn_DuplicateLoginDetected = 2131099713;
				
				// aapt resource value: 0x7f060042
				public static int LogOn_DuplicateLoginForce = 2131099714;
				
				// aapt resource value: 0x7f06003f
				public static int LogOn_DuplicatedDriverLogin = 2131099711;
				
				// aapt resource value: 0x7f060040
				public static int LogOn_DuplicatedVehicleLogin = 2131099712;
				
				// aapt resource value: 0x7f060039
				public static int LogOn_ExitLabel = 2131099705;
				
				// aapt resource value: 0x7f060034
				public static int LogOn_Header = 2131099700;
				
				// aapt resource value: 0x7f06003b
				public static int LogOn_LoginErrorIncorrectVehicleLogin = 2131099707;
				
				// aapt resource value: 0x7f06003d
				public static int LogOn_LoginErrorUnknownDriver = 2131099709;
				
				// aapt resource value: 0x7f06003c
				public static int LogOn_LoginErrorUnknownVehicle = 2131099708;
				
				// aapt resource value: 0x7f06003a
				public static int LogOn_LogonLabel = 2131099706;
				
				// aapt resource value: 0x7f060035
				public static int LogOn_VehicleIDLabel = 2131099701;
				
				// aapt resource value: 0x7f060000
				public static int Manifest_ApplicationLabel = 2131099648;
				
				// aapt resource value: 0x7f060008
				public static int Menu_ApplicationQuit = 2131099656;
				
				// aapt resource value: 0x7f06000b
				public static int Menu_ApplicationQuitConfimation = 2131099659;
				
				// aapt resource value: 0x7f060006
				public static int Menu_Checklists = 2131099654;
				
				// aapt resource value: 0x7f060007
				public static int Menu_CompanyLogout = 2131099655;
				
				// aapt resource value: 0x7f06000a
				public static int Menu_CompanyLogoutConfimation = 2131099658;
				
				// aapt resource value: 0x7f060012
				public static int Menu_ConectionGpsProblem = 2131099666;
				
				// aapt resource value: 0x7f060011
				public static int Menu_ConectionProblem = 2131099665;
				
				// aapt resource value: 0x7f060009
				public static int Menu_DriverLogoutConfimation = 2131099657;
				
				// aapt resource value: 0x7f06000d
				public static int Menu_Edit = 2131099661;
				
				// aapt resource value: 0x7f06000e
				public static int Menu_EditAccept = 2131099662;
				
				// aapt resource value: 0x7f06000f
				public static int Menu_EditCancel = 2131099663;
				
				// aapt resource value: 0x7f060010
				public static int Menu_GpsProblem = 2131099664;
				
				// aapt resource value: 0x7f060013
				public static int Menu_LogOutMenuTitle = 2131099667;
				
				// aapt resource value: 0x7f060005
				public static int Menu_Logout = 2131099653;
				
				// aapt resource value: 0x7f060004
				public static int Menu_Messages = 2131099652;
				
				// aapt resource value: 0x7f06000c
				public static int Menu_Refresh = 2131099660;
				
				// aapt resource value: 0x7f060003
				public static int Menu_Tour = 2131099651;
				
				// aapt resource value: 0x7f060077
				public static int Message_EnterMessageHint = 2131099767;
				
				// aapt resource value: 0x7f060075
				public static int Message_Label = 2131099765;

				// aapt resource value: 0x7f060076
				public static int Message_Send = 2131099766;
				
				// aapt resource value: 0x7f060060
				public static int Notification_MessageTitle = 2131099744;
				
				// aapt resource value: 0x7f06006a
				public static int Notification_MsgAnswerLabel = 2131099754;
				
				// aapt resource value: 0x7f060064
				public static int Notification_MsgChangedTourContent = 2131099748;
				
				// aapt resource value: 0x7f060063
				public static int Notification_MsgChangedTourTitle = 2131099747;
				
				// aapt resource value: 0x7f06006c
				public static int Notification_MsgClose = 2131099756;
				
				// aapt resource value: 0x7f06006d
				public static int Notification_MsgConnectionError = 2131099757;
				
				// aapt resource value: 0x7f060066
				public static int Notification_MsgDeletedTourContent = 2131099750;
				
				// aapt resource value: 0x7f060065
				public static int Notification_MsgDeletedTourTitle = 2131099749;
				
				// aapt resource value: 0x7f060068
				public static int Notification_MsgMixedTourContent = 2131099752;
				
				// aapt resource value: 0x7f060067
				public static int Notification_MsgMixedTourTitle = 2131099751;
				
				// aapt resource value: 0x7f060069
				public static int Notification_MsgNewMessageTitle = 2131099753;
				
				// aapt resource value: 0x7f060062
				public static int Notification_MsgNewTourContent = 2131099746;
				
				// aapt resource value: 0x7f060061
				public static int Notification_MsgNewTourTitle = 2131099745;
				
				// aapt resource value: 0x7f06006e
				public static int Notification_MsgOK = 2131099758;
				
				// aapt resource value: 0x7f06006b
				public static int Notification_MsgShow = 2131099755;
				
				// aapt resource value: 0x7f06005a
				public static int Notification_NotLoged = 2131099738;
				
				// aapt resource value: 0x7f06005e
				public static int Notification_TourChanged = 2131099742;
				
				// aapt resource value: 0x7f06005d
				public static int Notification_TourDeleted = 2131099741;
				
				// aapt resource value: 0x7f06005f
				public static int Notification_TourDetails = 2131099743;
				
				// aapt resource value: 0x7f06005c
				public static int Notification_TourNew = 2131099740;
				
				// aapt resource value: 0x7f06005b
				public static int Notification_TourTitle = 2131099739;
				
				// aapt resource value: 0x7f060044
				public static int Options_AppearanceSettings = 2131099716;
				
				// aapt resource value: 0x7f060047
				public static int Options_Auto = 2131099719;
				
				// aapt resource value: 0x7f060054
				public static int Options_CameraMode = 2131099732;
				
				// aapt resource value: 0x7f060055
				public static int Options_CameraModeAndroid = 2131099733;
				
				// aapt resource value: 0x7f060056
				public static int Options_CameraModeInTouch = 2131099734;
				
				// aapt resource value: 0x7f06004c
				public static int Options_Car = 2131099724;
				
				// aapt resource value: 0x7f060053
				public static int Options_CarModeHeader = 2131099731;
				
				// aapt resource value: 0x7f060045
				public static int Options_Day = 2131099717;
				
				// aapt resource value: 0x7f06004b
				public static int Options_Driver = 2131099723;
				
				// aapt resource value: 0x7f060048
				public static int Options_ForceCarMode = 2131099720;
				
				// aapt resource value: 0x7f06004a
				public static int Options_ForceCarModeOff = 2131099722;
				
				// aapt resource value: 0x7f060049
				public static int Options_ForceCarModeOn = 2131099721;
				
				// aapt resource value: 0x7f060043
				public static int Options_Label = 2131099715;
				
				// aapt resource value: 0x7f06004f
				public static int Options_LastGps = 2131099727;
				
				// aapt resource value: 0x7f06004e
				public static int Options_LastSynch = 2131099726;
				
				// aapt resource value: 0x7f060051
				public static int Options_Latitude = 2131099729;
				
				// aapt resource value: 0x7f060050
				public static int Options_Longitude = 2131099728;
				
				// aapt resource value: 0x7f060046
				public static int Options_Night = 2131099718;
				
				// aapt resource value: 0x7f060057
				public static int Options_Note = 2131099735;
				
				// aapt resource value: 0x7f060058
				public static int Options_PrivacyStatement = 2131099736;
				
				// aapt resource value: 0x7f060059
				public static int Options_PrivacyStatementUrl = 2131099737;
				
				// aapt resource value: 0x7f060052
				public static int Options_ThemeSelectionHeader = 2131099730;
				
				// aapt resource value: 0x7f06004d
				public static int Options_Version = 2131099725;
				
				// aapt resource value: 0x7f060015
				public static int Progress_Title = 2131099669;
				
				// aapt resource value: 0x7f060014
				public static int Progress_defaultText = 2131099668;
				
				// aapt resource value: 0x7f060023
				public static int ReportActivity_Label = 2131099683;
				
				// aapt resource value: 0x7f0600be
				public static int Signature_Clear = 2131099838;
				
				// aapt resource value: 0x7f0600bd
				public static int Signature_Label = 2131099837;
				
				// aapt resource value: 0x7f0600bf
				public static int Signature_Save = 2131099839;
				
				// aapt resource value: 0x7f0600a0
				public static int StationDetail_Arrival = 2131099808;
				
				// aapt resource value: 0x7f0600ac
				public static int StationDetail_AssociatedLoadingStation = 2131099820;
				
				// aapt resource value: 0x7f0600ae
				public static int StationDetail_AssociatedLoadingStations = 2131099822;
				
				// aapt resource value: 0x7f0600ab
				public static int StationDetail_AssociatedUnloadingStation = 2131099819;
				
				// aapt resource value: 0x7f0600ad
				public static int StationDetail_AssociatedUnloadingStations = 2131099821;
				
				// aapt resource value: 0x7f0600a8
				public static int StationDetail_Contact = 2131099816;
				
				// aapt resource value: 0x7f0600a3
				public static int StationDetail_Departure = 2131099811;
				
				// aapt resource value: 0x7f0600a9
				public static int StationDetail_Details = 2131099817;
				
				// aapt resource value: 0x7f0600aa
				public static int StationDetail_Functions = 2131099818;
				
				// aapt resource value: 0x7f0600b3
				public static int StationDetail_Incoming = 2131099827;
				
				// aapt resource value: 0x7f0600b1
				public static int StationDetail_NavigationHeader = 2131099825;
				
				// aapt resource value: 0x7f0600ba
				public static int StationDetail_Next = 2131099834;
				
				// aapt resource value: 0x7f0600b2
				public static int StationDetail_Outgoing = 2131099826;
				
				// aapt resource value: 0x7f0600af
				public static int StationDetail_PositionDetails = 2131099823;
				
				// aapt resource value: 0x7f0600b0
				public static int StationDetail_PositionDetailsNum = 2131099824;
				
				// aapt resource value: 0x7f0600bb
				public static int StationDetail_Previous = 2131099835;
				
				// aapt resource value: 0x7f0600a4
				public static int StationDetail_Problem = 2131099812;
				
				// aapt resource value: 0x7f0600a5
				public static int StationDetail_Reset = 2131099813;
				
				// aapt resource value: 0x7f0600b9
				public static int StationDetail_SelectApplication = 2131099833;
				
				// aapt resource value: 0x7f0600b4
				public static int StationDetail_Signature = 2131099828;
				
				// aapt resource value: 0x7f0600b5
				public static int StationDetail_StationPictures = 2131099829;
				
				// aapt resource value: 0x7f0600b8
				public static int StationDetail_StatusPending = 2131099832;
				
				// aapt resource value: 0x7f0600b7
				public static int StationDetail_StatusTransferred = 2131099831;
				
				// aapt resource value: 0x7f0600a6
				public static int StationDetail_Target = 2131099814;
				
				// aapt resource value: 0x7f0600a7
				public static int StationDetail_TargetNum = 2131099815;
				
				// aapt resource value: 0x7f0600b6
				public static int StationDetail_Weight = 2131099830;
				
				// aapt resource value: 0x7f0600a2
				public static int StationDetail_WorkEnded = 2131099810;
				
				// aapt resource value: 0x7f0600a1
				public static int StationDetail_WorkStarted = 2131099809;
				
				// aapt resource value: 0x7f06009f
				public static int StationDetails_Label = 2131099807;
				
				// aapt resource value: 0x7f060090
				public static int StationList_AcceptButton = 2131099792;
				
				// aapt resource value: 0x7f060092
				public static int StationList_EndTourButton = 2131099794;
				
				// aapt resource value: 0x7f06008e
				public static int StationList_Label = 2131099790;
				
				// aapt resource value: 0x7f06008f
				public static int StationList_RejectButton = 2131099791;
				
				// aapt resource value: 0x7f060091
				public static int StationList_ResetButton = 2131099793;
				
				// aapt resource value: 0x7f060093
				public static int StationList_StartTourButton = 2131099795;
				
				// aapt resource value: 0x7f0600bc
				public static int StationStatusList_Header = 2131099836;
				
				// aapt resource value: 0x7f060094
				public static int StationStatusView_Arrived = 2131099796;
				
				// aapt resource value: 0x7f060095
				public static int StationStatusView_Departed = 2131099797;
				
				// aapt resource value: 0x7f06009d
				public static int StationStatusView_Error = 2131099805;
				
				// aapt resource value: 0x7f060097
				public static int StationStatusView_LoadWorkEnded = 2131099799;
				
				// aapt resource value: 0x7f06009a
				public static int StationStatusView_LoadWorkStarted = 2131099802;
				
				// aapt resource value: 0x7f060096
				public static int StationStatusView_Unknown = 2131099798;
				
				// aapt resource value: 0x7f060098
				public static int StationStatusView_UnloadWorkEnded = 2131099800;
				
				// aapt resource value: 0x7f06009b
				public static int StationStatusView_UnloadWorkStarted = 2131099803;
				
				// aapt resource value: 0x7f060099
				public static int StationStatusView_WorkEnded = 2131099801;
				
				// aapt resource value: 0x7f06009c
				public static int StationStatusView_WorkStarted = 2131099804;
				
				// aapt resource value: 0x7f0600c0
				public static int SwapNumber_Back = 2131099840;
				
				// aapt resource value: 0x7f0600c3
				public static int SwapNumber_Label = 2131099843;
				
				// aapt resource value: 0x7f0600c4
				public static int SwapNumber_Obligatory = 2131099844;
				
				// aapt resource value: 0x7f0600c2
				public static int SwapNumber_Ok = 2131099842;
				
				// aapt resource value: 0x7f0600c1
				public static int SwapNumber_Skip = 2131099841;
				
				// aapt resource value: 0x7f06009e
				public static int TemplatesList_Header = 2131099806;
				
				// aapt resource value: 0x7f06008c
				public static int TourListItem_Active = 2131099788;
				
				// aapt resource value: 0x7f06008d
				public static int TourListItem_Changed = 2131099789;
				
				// aapt resource value: 0x7f060089
				public static int TourListItem_End = 2131099785;
				
				// aapt resource value: 0x7f060088
				public static int TourListItem_Start = 2131099784;
				
				// aapt resource value: 0x7f060087
				public static int TourListItem_TourNo = 2131099783;
				
				// aapt resource value: 0x7f06008a
				public static int TourListItem_Tralier = 2131099786;
				
				// aapt resource value: 0x7f06008b
				public static int TourListItem_Unread = 2131099787;
				
				// aapt resource value: 0x7f060078
				public static int Tour_Label = 2131099768;

				// aapt resource value: 0x7f0600c5
				public static int WeightReturn_Label = 2131099845;
				static String() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private String() {
				}
			}
			
			public class Style {
				
				// aapt resource value: 0x7f070010
				public static int ActionBarText = 2131165200;
				
				// aapt resource value: 0x7f070011
				public static int ActionBarTextSmall = 2131165201;
				
				// aapt resource value: 0x7f070002
				public static int BaseButton = 2131165186;
				
				// aapt resource value: 0x7f070003
				public static int BaseEdit = 2131165187;
				
				// aapt resource value: 0x7f070008
				public static int BaseHeader = 2131165192;
				
				// aapt resource value: 0x7f070004
				public static int BaseLabel = 2131165188;
				
				// aapt resource value: 0x7f070009
				public static int BaseMainLine = 2131165193;
				
				// aapt resource value: 0x7f070000
				public static int BaseMediumText = 2131165184;
				
				// aapt resource value: 0x7f07000a
				public static int BaseOtherLine = 2131165194;
				
				// aapt resource value: 0x7f07000b
				public static int BaseRadioButton = 2131165195;
				
				// aapt resource value: 0x7f070001
				public static int BaseSmallText = 2131165185;
				
				// aapt resource value: 0x7f07000c
				public static int BlueButton = 2131165196;
				
				// aapt resource value: 0x7f070007
				public static int DarkThemeSelector = 2131165191;
				
				// aapt resource value: 0x7f07001b
				public static int GreenShadowButton = 2131165211;
				
				// aapt resource value: 0x7f070005
				public static int GridButton = 2131165189;
				
				// aapt resource value: 0x7f070006
				public static int LightThemeSelector = 2131165190;
				
				// aapt resource value: 0x7f07000f
				public static int LogonButton = 2131165199;
				
				// aapt resource value: 0x7f07000e
				public static int LogonEdit = 2131165198;
				
				// aapt resource value: 0x7f07000d
				public static int LogonLabel = 2131165197;
				
				// aapt resource value: 0x7f070022
				public static int MessageButton = 2131165218;
				
				// aapt resource value: 0x7f070020
				public static int MessageListItemMainLine = 2131165216;
				
				// aapt resource value: 0x7f070021
				public static int MessageListItemOtherLine = 2131165217;
				
				// aapt resource value: 0x7f070023
				public static int OptionsHeader = 2131165219;
				
				// aapt resource value: 0x7f070024
				public static int OptionsOtherLine = 2131165220;
				
				// aapt resource value: 0x7f070025
				public static int OptionsRadioButton = 2131165221;
				
				// aapt resource value: 0x7f07001a
				public static int StationDetailButton = 2131165210;
				
				// aapt resource value: 0x7f070018
				public static int StationDetailHeader = 2131165208;
				
				// aapt resource value: 0x7f070019
				public static int StationDetailOtherLine = 2131165209;
				
				// aapt resource value: 0x7f070016
				public static int StationListButtonGreen = 2131165206;
				
				// aapt resource value: 0x7f070017
				public static int StationListButtonRed = 2131165207;
				
				// aapt resource value: 0x7f070014
				public static int StationListItemMainLine = 2131165204;
				
				// aapt resource value: 0x7f070015
				public static int StationListItemOtherLine = 2131165205;
				
				// aapt resource value: 0x7f070026
				public static int Theme_Transparent = 2131165222;
				
				// aapt resource value: 0x7f070012
				public static int TourListItemHeader = 2131165202;
				
				// aapt resource value: 0x7f070013
				public static int TourListItemOtherLine = 2131165203;
				
				// aapt resource value: 0x7f07001f
				public static int WeightReturnButton = 2131165215;
			
				// aapt resource value: 0x7f07001e
				public static int WeightReturnEdit = 2131165214;
			
				// aapt resource value: 0x7f07001c
				public static int WeightReturnHeader = 2131165212;
			
				// aapt resource value: 0x7f07001d
				public static int WeightReturnMainLine = 2131165213;
				
				static Style() {
					global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				}
				
				private Style() {
				}
			}
		}
}
#pragma warning restore 1591
