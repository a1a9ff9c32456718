namespace Pelbevio.InTouch.DataAccess.WcfMobileService {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MobileServiceClient : System.ServiceModel.ClientBase<IMobileService>, IMobileService {
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginSendGpsDatasDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndSendGpsDatasDelegate;
        
        private System.Threading.SendOrPostCallback onSendGpsDatasCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginSendDrivingPeriodDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndSendDrivingPeriodDelegate;
        
        private System.Threading.SendOrPostCallback onSendDrivingPeriodCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginSendStationStatusAdvDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndSendStationStatusAdvDelegate;
        
        private System.Threading.SendOrPostCallback onSendStationStatusAdvCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginSendTourStatusDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndSendTourStatusDelegate;
        
        private System.Threading.SendOrPostCallback onSendTourStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginSendMessageStatusDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndSendMessageStatusDelegate;
        
        private System.Threading.SendOrPostCallback onSendMessageStatusCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginSendMessageDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndSendMessageDelegate;
        
        private System.Threading.SendOrPostCallback onSendMessageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginGetModificationCounterDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndGetModificationCounterDelegate;
        
        private System.Threading.SendOrPostCallback onGetModificationCounterCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginGetNewToursCompressedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndGetNewToursCompressedDelegate;
        
        private System.Threading.SendOrPostCallback onGetNewToursCompressedCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginLoggedInDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndLoggedInDelegate;
        
        private System.Threading.SendOrPostCallback onLoggedInCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginLoginAdvDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndLoginAdvDelegate;
        
        private System.Threading.SendOrPostCallback onLoginAdvCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginVerifyCompanyDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndVerifyCompanyDelegate;
        
        private System.Threading.SendOrPostCallback onVerifyCompanyCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginGetClientUrlDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndGetClientUrlDelegate;
        
        private System.Threading.SendOrPostCallback onGetClientUrlCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginLogoutSessionDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndLogoutSessionDelegate;
        
        private System.Threading.SendOrPostCallback onLogoutSessionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginCheckDuplicatedLoginDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndCheckDuplicatedLoginDelegate;
        
        private System.Threading.SendOrPostCallback onCheckDuplicatedLoginCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginGetLastDrivingPeriodDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndGetLastDrivingPeriodDelegate;
        
        private System.Threading.SendOrPostCallback onGetLastDrivingPeriodCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginAddFileDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndAddFileDelegate;
        
        private System.Threading.SendOrPostCallback onAddFileCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginUploadFileFinishedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndUploadFileFinishedDelegate;
        
        private System.Threading.SendOrPostCallback onUploadFileFinishedCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginDeleteFileDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndDeleteFileDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteFileCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginConnectivityTestDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndConnectivityTestDelegate;
        
        private System.Threading.SendOrPostCallback onConnectivityTestCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginSendPushNotificationTokenDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndSendPushNotificationTokenDelegate;
        
        private System.Threading.SendOrPostCallback onSendPushNotificationTokenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public MobileServiceClient() {
        }
        
        public MobileServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MobileServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MobileServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MobileServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpCookieC" +
                            "ontainerBindingElement.");
                }
            }
        }

        public event System.EventHandler<SendGpsDatasCompletedEventArgs> SendGpsDatasCompleted;

        public event System.EventHandler<SendDrivingPeriodCompletedEventArgs> SendDrivingPeriodCompleted;

        public event System.EventHandler<SendStationStatusAdvCompletedEventArgs> SendStationStatusAdvCompleted;

        public event System.EventHandler<SendTourStatusCompletedEventArgs> SendTourStatusCompleted;

        public event System.EventHandler<SendMessageStatusCompletedEventArgs> SendMessageStatusCompleted;

        public event System.EventHandler<SendMessageCompletedEventArgs> SendMessageCompleted;

        public event System.EventHandler<GetModificationCounterCompletedEventArgs> GetModificationCounterCompleted;

        public event System.EventHandler<GetNewToursCompressedCompletedEventArgs> GetNewToursCompressedCompleted;

        public event System.EventHandler<LoggedInCompletedEventArgs> LoggedInCompleted;

        public event System.EventHandler<LoginAdvCompletedEventArgs> LoginAdvCompleted;

        public event System.EventHandler<VerifyCompanyCompletedEventArgs> VerifyCompanyCompleted;

        public event System.EventHandler<GetClientUrlCompletedEventArgs> GetClientUrlCompleted;

        public event System.EventHandler<LogoutSessionCompletedEventArgs> LogoutSessionCompleted;

        public event System.EventHandler<CheckDuplicatedLoginCompletedEventArgs> CheckDuplicatedLoginCompleted;

        public event System.EventHandler<GetLastDrivingPeriodCompletedEventArgs> GetLastDrivingPeriodCompleted;

        public event System.EventHandler<AddFileCompletedEventArgs> AddFileCompleted;

        public event System.EventHandler<UploadFileFinishedCompletedEventArgs> UploadFileFinishedCompleted;

        public event System.EventHandler<DeleteFileCompletedEventArgs> DeleteFileCompleted;

        public event System.EventHandler<ConnectivityTestCompletedEventArgs> ConnectivityTestCompleted;

        public event System.EventHandler<SendPushNotificationTokenCompletedEventArgs> SendPushNotificationTokenCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginSendGpsDatas(byte[] csvListCompressed, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendGpsDatas(csvListCompressed, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndSendGpsDatas(System.IAsyncResult result) {
            return base.Channel.EndSendGpsDatas(result);
        }
        
        private System.IAsyncResult OnBeginSendGpsDatas(object[] inValues, System.AsyncCallback callback, object asyncState) {
            byte[] csvListCompressed = ((byte[])(inValues[0]));
            return ((IMobileService)(this)).BeginSendGpsDatas(csvListCompressed, callback, asyncState);
        }
        
        private object[] OnEndSendGpsDatas(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndSendGpsDatas(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendGpsDatasCompleted(object state) {
            if ((this.SendGpsDatasCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.SendGpsDatasCompleted(this, new SendGpsDatasCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendGpsDatasAsync(byte[] csvListCompressed) {
            this.SendGpsDatasAsync(csvListCompressed, null);
        }
        
        public void SendGpsDatasAsync(byte[] csvListCompressed, object userState) {
            if ((this.onBeginSendGpsDatasDelegate == null)) {
                this.onBeginSendGpsDatasDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginSendGpsDatas);
            }
            if ((this.onEndSendGpsDatasDelegate == null)) {
                this.onEndSendGpsDatasDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndSendGpsDatas);
            }
            if ((this.onSendGpsDatasCompletedDelegate == null)) {
                this.onSendGpsDatasCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendGpsDatasCompleted);
            }
            base.InvokeAsync(this.onBeginSendGpsDatasDelegate, new object[] {
                        csvListCompressed}, this.onEndSendGpsDatasDelegate, this.onSendGpsDatasCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginSendDrivingPeriod(string session, System.DateTimeOffset timestamp, int status, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendDrivingPeriod(session, timestamp, status, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndSendDrivingPeriod(System.IAsyncResult result) {
            return base.Channel.EndSendDrivingPeriod(result);
        }
        
        private System.IAsyncResult OnBeginSendDrivingPeriod(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            System.DateTimeOffset timestamp = ((System.DateTimeOffset)(inValues[1]));
            int status = ((int)(inValues[2]));
            return ((IMobileService)(this)).BeginSendDrivingPeriod(session, timestamp, status, callback, asyncState);
        }
        
        private object[] OnEndSendDrivingPeriod(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndSendDrivingPeriod(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendDrivingPeriodCompleted(object state) {
            if ((this.SendDrivingPeriodCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.SendDrivingPeriodCompleted(this, new SendDrivingPeriodCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendDrivingPeriodAsync(string session, System.DateTimeOffset timestamp, int status) {
            this.SendDrivingPeriodAsync(session, timestamp, status, null);
        }
        
        public void SendDrivingPeriodAsync(string session, System.DateTimeOffset timestamp, int status, object userState) {
            if ((this.onBeginSendDrivingPeriodDelegate == null)) {
                this.onBeginSendDrivingPeriodDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginSendDrivingPeriod);
            }
            if ((this.onEndSendDrivingPeriodDelegate == null)) {
                this.onEndSendDrivingPeriodDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndSendDrivingPeriod);
            }
            if ((this.onSendDrivingPeriodCompletedDelegate == null)) {
                this.onSendDrivingPeriodCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendDrivingPeriodCompleted);
            }
            base.InvokeAsync(this.onBeginSendDrivingPeriodDelegate, new object[] {
                        session,
                        timestamp,
                        status}, this.onEndSendDrivingPeriodDelegate, this.onSendDrivingPeriodCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginSendStationStatusAdv(string session, int tour, int station, System.DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendStationStatusAdv(session, tour, station, timestamp, status, detailXml, wab1, wab2, checklist, loadingUnitsExchange, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndSendStationStatusAdv(System.IAsyncResult result) {
            return base.Channel.EndSendStationStatusAdv(result);
        }
        
        private System.IAsyncResult OnBeginSendStationStatusAdv(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            int tour = ((int)(inValues[1]));
            int station = ((int)(inValues[2]));
            System.DateTimeOffset timestamp = ((System.DateTimeOffset)(inValues[3]));
            int status = ((int)(inValues[4]));
            string detailXml = ((string)(inValues[5]));
            string wab1 = ((string)(inValues[6]));
            string wab2 = ((string)(inValues[7]));
            string checklist = ((string)(inValues[8]));
            string loadingUnitsExchange = ((string)(inValues[9]));
            return ((IMobileService)(this)).BeginSendStationStatusAdv(session, tour, station, timestamp, status, detailXml, wab1, wab2, checklist, loadingUnitsExchange, callback, asyncState);
        }
        
        private object[] OnEndSendStationStatusAdv(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndSendStationStatusAdv(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendStationStatusAdvCompleted(object state) {
            if ((this.SendStationStatusAdvCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.SendStationStatusAdvCompleted(this, new SendStationStatusAdvCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendStationStatusAdvAsync(string session, int tour, int station, System.DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange) {
            this.SendStationStatusAdvAsync(session, tour, station, timestamp, status, detailXml, wab1, wab2, checklist, loadingUnitsExchange, null);
        }
        
        public void SendStationStatusAdvAsync(string session, int tour, int station, System.DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange, object userState) {
            if ((this.onBeginSendStationStatusAdvDelegate == null)) {
                this.onBeginSendStationStatusAdvDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginSendStationStatusAdv);
            }
            if ((this.onEndSendStationStatusAdvDelegate == null)) {
                this.onEndSendStationStatusAdvDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndSendStationStatusAdv);
            }
            if ((this.onSendStationStatusAdvCompletedDelegate == null)) {
                this.onSendStationStatusAdvCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendStationStatusAdvCompleted);
            }
            base.InvokeAsync(this.onBeginSendStationStatusAdvDelegate, new object[] {
                        session,
                        tour,
                        station,
                        timestamp,
                        status,
                        detailXml,
                        wab1,
                        wab2,
                        checklist,
                        loadingUnitsExchange}, this.onEndSendStationStatusAdvDelegate, this.onSendStationStatusAdvCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginSendTourStatus(string session, int tour, System.DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendTourStatus(session, tour, timestamp, detailXml, status, confirm, customData, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndSendTourStatus(System.IAsyncResult result) {
            return base.Channel.EndSendTourStatus(result);
        }
        
        private System.IAsyncResult OnBeginSendTourStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            int tour = ((int)(inValues[1]));
            System.DateTimeOffset timestamp = ((System.DateTimeOffset)(inValues[2]));
            string detailXml = ((string)(inValues[3]));
            int status = ((int)(inValues[4]));
            bool confirm = ((bool)(inValues[5]));
            string customData = ((string)(inValues[6]));
            return ((IMobileService)(this)).BeginSendTourStatus(session, tour, timestamp, detailXml, status, confirm, customData, callback, asyncState);
        }
        
        private object[] OnEndSendTourStatus(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndSendTourStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendTourStatusCompleted(object state) {
            if ((this.SendTourStatusCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.SendTourStatusCompleted(this, new SendTourStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendTourStatusAsync(string session, int tour, System.DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData) {
            this.SendTourStatusAsync(session, tour, timestamp, detailXml, status, confirm, customData, null);
        }
        
        public void SendTourStatusAsync(string session, int tour, System.DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData, object userState) {
            if ((this.onBeginSendTourStatusDelegate == null)) {
                this.onBeginSendTourStatusDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginSendTourStatus);
            }
            if ((this.onEndSendTourStatusDelegate == null)) {
                this.onEndSendTourStatusDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndSendTourStatus);
            }
            if ((this.onSendTourStatusCompletedDelegate == null)) {
                this.onSendTourStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendTourStatusCompleted);
            }
            base.InvokeAsync(this.onBeginSendTourStatusDelegate, new object[] {
                        session,
                        tour,
                        timestamp,
                        detailXml,
                        status,
                        confirm,
                        customData}, this.onEndSendTourStatusDelegate, this.onSendTourStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginSendMessageStatus(string sessionStr, System.DateTimeOffset timestamp, int status, System.Guid guid, bool confirm, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendMessageStatus(sessionStr, timestamp, status, guid, confirm, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndSendMessageStatus(System.IAsyncResult result) {
            return base.Channel.EndSendMessageStatus(result);
        }
        
        private System.IAsyncResult OnBeginSendMessageStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sessionStr = ((string)(inValues[0]));
            System.DateTimeOffset timestamp = ((System.DateTimeOffset)(inValues[1]));
            int status = ((int)(inValues[2]));
            System.Guid guid = ((System.Guid)(inValues[3]));
            bool confirm = ((bool)(inValues[4]));
            return ((IMobileService)(this)).BeginSendMessageStatus(sessionStr, timestamp, status, guid, confirm, callback, asyncState);
        }
        
        private object[] OnEndSendMessageStatus(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndSendMessageStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendMessageStatusCompleted(object state) {
            if ((this.SendMessageStatusCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.SendMessageStatusCompleted(this, new SendMessageStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendMessageStatusAsync(string sessionStr, System.DateTimeOffset timestamp, int status, System.Guid guid, bool confirm) {
            this.SendMessageStatusAsync(sessionStr, timestamp, status, guid, confirm, null);
        }
        
        public void SendMessageStatusAsync(string sessionStr, System.DateTimeOffset timestamp, int status, System.Guid guid, bool confirm, object userState) {
            if ((this.onBeginSendMessageStatusDelegate == null)) {
                this.onBeginSendMessageStatusDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginSendMessageStatus);
            }
            if ((this.onEndSendMessageStatusDelegate == null)) {
                this.onEndSendMessageStatusDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndSendMessageStatus);
            }
            if ((this.onSendMessageStatusCompletedDelegate == null)) {
                this.onSendMessageStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendMessageStatusCompleted);
            }
            base.InvokeAsync(this.onBeginSendMessageStatusDelegate, new object[] {
                        sessionStr,
                        timestamp,
                        status,
                        guid,
                        confirm}, this.onEndSendMessageStatusDelegate, this.onSendMessageStatusCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginSendMessage(string sessionStr, string text, System.DateTimeOffset timestamp, System.Guid guid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendMessage(sessionStr, text, timestamp, guid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndSendMessage(System.IAsyncResult result) {
            return base.Channel.EndSendMessage(result);
        }
        
        private System.IAsyncResult OnBeginSendMessage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sessionStr = ((string)(inValues[0]));
            string text = ((string)(inValues[1]));
            System.DateTimeOffset timestamp = ((System.DateTimeOffset)(inValues[2]));
            System.Guid guid = ((System.Guid)(inValues[3]));
            return ((IMobileService)(this)).BeginSendMessage(sessionStr, text, timestamp, guid, callback, asyncState);
        }
        
        private object[] OnEndSendMessage(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndSendMessage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendMessageCompleted(object state) {
            if ((this.SendMessageCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.SendMessageCompleted(this, new SendMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendMessageAsync(string sessionStr, string text, System.DateTimeOffset timestamp, System.Guid guid) {
            this.SendMessageAsync(sessionStr, text, timestamp, guid, null);
        }
        
        public void SendMessageAsync(string sessionStr, string text, System.DateTimeOffset timestamp, System.Guid guid, object userState) {
            if ((this.onBeginSendMessageDelegate == null)) {
                this.onBeginSendMessageDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginSendMessage);
            }
            if ((this.onEndSendMessageDelegate == null)) {
                this.onEndSendMessageDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndSendMessage);
            }
            if ((this.onSendMessageCompletedDelegate == null)) {
                this.onSendMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendMessageCompleted);
            }
            base.InvokeAsync(this.onBeginSendMessageDelegate, new object[] {
                        sessionStr,
                        text,
                        timestamp,
                        guid}, this.onEndSendMessageDelegate, this.onSendMessageCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginGetModificationCounter(string session, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetModificationCounter(session, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IMobileService.EndGetModificationCounter(System.IAsyncResult result) {
            return base.Channel.EndGetModificationCounter(result);
        }
        
        private System.IAsyncResult OnBeginGetModificationCounter(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            return ((IMobileService)(this)).BeginGetModificationCounter(session, callback, asyncState);
        }
        
        private object[] OnEndGetModificationCounter(System.IAsyncResult result) {
            int retVal = ((IMobileService)(this)).EndGetModificationCounter(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetModificationCounterCompleted(object state) {
            if ((this.GetModificationCounterCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetModificationCounterCompleted(this, new GetModificationCounterCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetModificationCounterAsync(string session) {
            this.GetModificationCounterAsync(session, null);
        }
        
        public void GetModificationCounterAsync(string session, object userState) {
            if ((this.onBeginGetModificationCounterDelegate == null)) {
                this.onBeginGetModificationCounterDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginGetModificationCounter);
            }
            if ((this.onEndGetModificationCounterDelegate == null)) {
                this.onEndGetModificationCounterDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndGetModificationCounter);
            }
            if ((this.onGetModificationCounterCompletedDelegate == null)) {
                this.onGetModificationCounterCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetModificationCounterCompleted);
            }
            base.InvokeAsync(this.onBeginGetModificationCounterDelegate, new object[] {
                        session}, this.onEndGetModificationCounterDelegate, this.onGetModificationCounterCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginGetNewToursCompressed(string session, int modificationCounter, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNewToursCompressed(session, modificationCounter, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        byte[] IMobileService.EndGetNewToursCompressed(System.IAsyncResult result) {
            return base.Channel.EndGetNewToursCompressed(result);
        }
        
        private System.IAsyncResult OnBeginGetNewToursCompressed(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            int modificationCounter = ((int)(inValues[1]));
            return ((IMobileService)(this)).BeginGetNewToursCompressed(session, modificationCounter, callback, asyncState);
        }
        
        private object[] OnEndGetNewToursCompressed(System.IAsyncResult result) {
            byte[] retVal = ((IMobileService)(this)).EndGetNewToursCompressed(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetNewToursCompressedCompleted(object state) {
            if ((this.GetNewToursCompressedCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetNewToursCompressedCompleted(this, new GetNewToursCompressedCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNewToursCompressedAsync(string session, int modificationCounter) {
            this.GetNewToursCompressedAsync(session, modificationCounter, null);
        }
        
        public void GetNewToursCompressedAsync(string session, int modificationCounter, object userState) {
            if ((this.onBeginGetNewToursCompressedDelegate == null)) {
                this.onBeginGetNewToursCompressedDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginGetNewToursCompressed);
            }
            if ((this.onEndGetNewToursCompressedDelegate == null)) {
                this.onEndGetNewToursCompressedDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndGetNewToursCompressed);
            }
            if ((this.onGetNewToursCompressedCompletedDelegate == null)) {
                this.onGetNewToursCompressedCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNewToursCompressedCompleted);
            }
            base.InvokeAsync(this.onBeginGetNewToursCompressedDelegate, new object[] {
                        session,
                        modificationCounter}, this.onEndGetNewToursCompressedDelegate, this.onGetNewToursCompressedCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginLoggedIn(string session, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLoggedIn(session, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndLoggedIn(System.IAsyncResult result) {
            return base.Channel.EndLoggedIn(result);
        }
        
        private System.IAsyncResult OnBeginLoggedIn(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            return ((IMobileService)(this)).BeginLoggedIn(session, callback, asyncState);
        }
        
        private object[] OnEndLoggedIn(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndLoggedIn(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLoggedInCompleted(object state) {
            if ((this.LoggedInCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.LoggedInCompleted(this, new LoggedInCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LoggedInAsync(string session) {
            this.LoggedInAsync(session, null);
        }
        
        public void LoggedInAsync(string session, object userState) {
            if ((this.onBeginLoggedInDelegate == null)) {
                this.onBeginLoggedInDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginLoggedIn);
            }
            if ((this.onEndLoggedInDelegate == null)) {
                this.onEndLoggedInDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndLoggedIn);
            }
            if ((this.onLoggedInCompletedDelegate == null)) {
                this.onLoggedInCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoggedInCompleted);
            }
            base.InvokeAsync(this.onBeginLoggedInDelegate, new object[] {
                        session}, this.onEndLoggedInDelegate, this.onLoggedInCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginLoginAdv(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLoginAdv(company, companyPin, vehicleLogin, driverLogin, vehiclePin, deviceId, simId, version, forceLogin, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IMobileService.EndLoginAdv(System.IAsyncResult result) {
            return base.Channel.EndLoginAdv(result);
        }
        
        private System.IAsyncResult OnBeginLoginAdv(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int company = ((int)(inValues[0]));
            int companyPin = ((int)(inValues[1]));
            string vehicleLogin = ((string)(inValues[2]));
            string driverLogin = ((string)(inValues[3]));
            int vehiclePin = ((int)(inValues[4]));
            string deviceId = ((string)(inValues[5]));
            string simId = ((string)(inValues[6]));
            string version = ((string)(inValues[7]));
            bool forceLogin = ((bool)(inValues[8]));
            return ((IMobileService)(this)).BeginLoginAdv(company, companyPin, vehicleLogin, driverLogin, vehiclePin, deviceId, simId, version, forceLogin, callback, asyncState);
        }
        
        private object[] OnEndLoginAdv(System.IAsyncResult result) {
            string retVal = ((IMobileService)(this)).EndLoginAdv(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLoginAdvCompleted(object state) {
            if ((this.LoginAdvCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.LoginAdvCompleted(this, new LoginAdvCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LoginAdvAsync(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin) {
            this.LoginAdvAsync(company, companyPin, vehicleLogin, driverLogin, vehiclePin, deviceId, simId, version, forceLogin, null);
        }
        
        public void LoginAdvAsync(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin, object userState) {
            if ((this.onBeginLoginAdvDelegate == null)) {
                this.onBeginLoginAdvDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginLoginAdv);
            }
            if ((this.onEndLoginAdvDelegate == null)) {
                this.onEndLoginAdvDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndLoginAdv);
            }
            if ((this.onLoginAdvCompletedDelegate == null)) {
                this.onLoginAdvCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoginAdvCompleted);
            }
            base.InvokeAsync(this.onBeginLoginAdvDelegate, new object[] {
                        company,
                        companyPin,
                        vehicleLogin,
                        driverLogin,
                        vehiclePin,
                        deviceId,
                        simId,
                        version,
                        forceLogin}, this.onEndLoginAdvDelegate, this.onLoginAdvCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginVerifyCompany(int company, int companyPin, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginVerifyCompany(company, companyPin, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndVerifyCompany(out string url, System.IAsyncResult result) {
            return base.Channel.EndVerifyCompany(out url, result);
        }
        
        private System.IAsyncResult OnBeginVerifyCompany(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int company = ((int)(inValues[0]));
            int companyPin = ((int)(inValues[1]));
            return ((IMobileService)(this)).BeginVerifyCompany(company, companyPin, callback, asyncState);
        }
        
        private object[] OnEndVerifyCompany(System.IAsyncResult result) {
            string url = base.GetDefaultValueForInitialization<string>();
            bool retVal = ((IMobileService)(this)).EndVerifyCompany(out url, result);
            return new object[] {
                    url,
                    retVal};
        }
        
        private void OnVerifyCompanyCompleted(object state) {
            if ((this.VerifyCompanyCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.VerifyCompanyCompleted(this, new VerifyCompanyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void VerifyCompanyAsync(int company, int companyPin) {
            this.VerifyCompanyAsync(company, companyPin, null);
        }
        
        public void VerifyCompanyAsync(int company, int companyPin, object userState) {
            if ((this.onBeginVerifyCompanyDelegate == null)) {
                this.onBeginVerifyCompanyDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginVerifyCompany);
            }
            if ((this.onEndVerifyCompanyDelegate == null)) {
                this.onEndVerifyCompanyDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndVerifyCompany);
            }
            if ((this.onVerifyCompanyCompletedDelegate == null)) {
                this.onVerifyCompanyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnVerifyCompanyCompleted);
            }
            base.InvokeAsync(this.onBeginVerifyCompanyDelegate, new object[] {
                        company,
                        companyPin}, this.onEndVerifyCompanyDelegate, this.onVerifyCompanyCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginGetClientUrl(int company, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetClientUrl(company, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IMobileService.EndGetClientUrl(System.IAsyncResult result) {
            return base.Channel.EndGetClientUrl(result);
        }
        
        private System.IAsyncResult OnBeginGetClientUrl(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int company = ((int)(inValues[0]));
            return ((IMobileService)(this)).BeginGetClientUrl(company, callback, asyncState);
        }
        
        private object[] OnEndGetClientUrl(System.IAsyncResult result) {
            string retVal = ((IMobileService)(this)).EndGetClientUrl(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetClientUrlCompleted(object state) {
            if ((this.GetClientUrlCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetClientUrlCompleted(this, new GetClientUrlCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetClientUrlAsync(int company) {
            this.GetClientUrlAsync(company, null);
        }
        
        public void GetClientUrlAsync(int company, object userState) {
            if ((this.onBeginGetClientUrlDelegate == null)) {
                this.onBeginGetClientUrlDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginGetClientUrl);
            }
            if ((this.onEndGetClientUrlDelegate == null)) {
                this.onEndGetClientUrlDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndGetClientUrl);
            }
            if ((this.onGetClientUrlCompletedDelegate == null)) {
                this.onGetClientUrlCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetClientUrlCompleted);
            }
            base.InvokeAsync(this.onBeginGetClientUrlDelegate, new object[] {
                        company}, this.onEndGetClientUrlDelegate, this.onGetClientUrlCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginLogoutSession(string session, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogoutSession(session, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndLogoutSession(System.IAsyncResult result) {
            return base.Channel.EndLogoutSession(result);
        }
        
        private System.IAsyncResult OnBeginLogoutSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            return ((IMobileService)(this)).BeginLogoutSession(session, callback, asyncState);
        }
        
        private object[] OnEndLogoutSession(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndLogoutSession(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLogoutSessionCompleted(object state) {
            if ((this.LogoutSessionCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.LogoutSessionCompleted(this, new LogoutSessionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LogoutSessionAsync(string session) {
            this.LogoutSessionAsync(session, null);
        }
        
        public void LogoutSessionAsync(string session, object userState) {
            if ((this.onBeginLogoutSessionDelegate == null)) {
                this.onBeginLogoutSessionDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginLogoutSession);
            }
            if ((this.onEndLogoutSessionDelegate == null)) {
                this.onEndLogoutSessionDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndLogoutSession);
            }
            if ((this.onLogoutSessionCompletedDelegate == null)) {
                this.onLogoutSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLogoutSessionCompleted);
            }
            base.InvokeAsync(this.onBeginLogoutSessionDelegate, new object[] {
                        session}, this.onEndLogoutSessionDelegate, this.onLogoutSessionCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginCheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckDuplicatedLogin(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin, device, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IMobileService.EndCheckDuplicatedLogin(System.IAsyncResult result) {
            return base.Channel.EndCheckDuplicatedLogin(result);
        }
        
        private System.IAsyncResult OnBeginCheckDuplicatedLogin(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int companyId = ((int)(inValues[0]));
            int companyPin = ((int)(inValues[1]));
            string vehicleLogin = ((string)(inValues[2]));
            string driverLogin = ((string)(inValues[3]));
            int vehiclePin = ((int)(inValues[4]));
            string device = ((string)(inValues[5]));
            return ((IMobileService)(this)).BeginCheckDuplicatedLogin(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin, device, callback, asyncState);
        }
        
        private object[] OnEndCheckDuplicatedLogin(System.IAsyncResult result) {
            string retVal = ((IMobileService)(this)).EndCheckDuplicatedLogin(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCheckDuplicatedLoginCompleted(object state) {
            if ((this.CheckDuplicatedLoginCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.CheckDuplicatedLoginCompleted(this, new CheckDuplicatedLoginCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CheckDuplicatedLoginAsync(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device) {
            this.CheckDuplicatedLoginAsync(companyId, companyPin, vehicleLogin, driverLogin, vehiclePin, device, null);
        }
        
        public void CheckDuplicatedLoginAsync(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device, object userState) {
            if ((this.onBeginCheckDuplicatedLoginDelegate == null)) {
                this.onBeginCheckDuplicatedLoginDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginCheckDuplicatedLogin);
            }
            if ((this.onEndCheckDuplicatedLoginDelegate == null)) {
                this.onEndCheckDuplicatedLoginDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndCheckDuplicatedLogin);
            }
            if ((this.onCheckDuplicatedLoginCompletedDelegate == null)) {
                this.onCheckDuplicatedLoginCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckDuplicatedLoginCompleted);
            }
            base.InvokeAsync(this.onBeginCheckDuplicatedLoginDelegate, new object[] {
                        companyId,
                        companyPin,
                        vehicleLogin,
                        driverLogin,
                        vehiclePin,
                        device}, this.onEndCheckDuplicatedLoginDelegate, this.onCheckDuplicatedLoginCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginGetLastDrivingPeriod(string sessionStr, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetLastDrivingPeriod(sessionStr, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IMobileService.EndGetLastDrivingPeriod(out System.DateTimeOffset sinceTime, System.IAsyncResult result) {
            return base.Channel.EndGetLastDrivingPeriod(out sinceTime, result);
        }
        
        private System.IAsyncResult OnBeginGetLastDrivingPeriod(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sessionStr = ((string)(inValues[0]));
            return ((IMobileService)(this)).BeginGetLastDrivingPeriod(sessionStr, callback, asyncState);
        }
        
        private object[] OnEndGetLastDrivingPeriod(System.IAsyncResult result) {
            System.DateTimeOffset sinceTime = base.GetDefaultValueForInitialization<System.DateTimeOffset>();
            int retVal = ((IMobileService)(this)).EndGetLastDrivingPeriod(out sinceTime, result);
            return new object[] {
                    sinceTime,
                    retVal};
        }
        
        private void OnGetLastDrivingPeriodCompleted(object state) {
            if ((this.GetLastDrivingPeriodCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetLastDrivingPeriodCompleted(this, new GetLastDrivingPeriodCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetLastDrivingPeriodAsync(string sessionStr) {
            this.GetLastDrivingPeriodAsync(sessionStr, null);
        }
        
        public void GetLastDrivingPeriodAsync(string sessionStr, object userState) {
            if ((this.onBeginGetLastDrivingPeriodDelegate == null)) {
                this.onBeginGetLastDrivingPeriodDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginGetLastDrivingPeriod);
            }
            if ((this.onEndGetLastDrivingPeriodDelegate == null)) {
                this.onEndGetLastDrivingPeriodDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndGetLastDrivingPeriod);
            }
            if ((this.onGetLastDrivingPeriodCompletedDelegate == null)) {
                this.onGetLastDrivingPeriodCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetLastDrivingPeriodCompleted);
            }
            base.InvokeAsync(this.onBeginGetLastDrivingPeriodDelegate, new object[] {
                        sessionStr}, this.onEndGetLastDrivingPeriodDelegate, this.onGetLastDrivingPeriodCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginAddFile(string session, System.Guid guid, string checksum, string filename, Pelbevio.InTouch.InTouchService.Contracts.FileType type, System.Nullable<long> tonr, System.Nullable<long> tanr, System.Nullable<long> stnr, int length, System.Nullable<System.Guid> messageGuid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginAddFile(session, guid, checksum, filename, type, tonr, tanr, stnr, length, messageGuid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IMobileService.EndAddFile(System.IAsyncResult result) {
            return base.Channel.EndAddFile(result);
        }
        
        private System.IAsyncResult OnBeginAddFile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            System.Guid guid = ((System.Guid)(inValues[1]));
            string checksum = ((string)(inValues[2]));
            string filename = ((string)(inValues[3]));
            Pelbevio.InTouch.InTouchService.Contracts.FileType type = ((Pelbevio.InTouch.InTouchService.Contracts.FileType)(inValues[4]));
            System.Nullable<long> tonr = ((System.Nullable<long>)(inValues[5]));
            System.Nullable<long> tanr = ((System.Nullable<long>)(inValues[6]));
            System.Nullable<long> stnr = ((System.Nullable<long>)(inValues[7]));
            int length = ((int)(inValues[8]));
            System.Nullable<System.Guid> messageGuid = ((System.Nullable<System.Guid>)(inValues[9]));
            return ((IMobileService)(this)).BeginAddFile(session, guid, checksum, filename, type, tonr, tanr, stnr, length, messageGuid, callback, asyncState);
        }
        
        private object[] OnEndAddFile(System.IAsyncResult result) {
            string retVal = ((IMobileService)(this)).EndAddFile(result);
            return new object[] {
                    retVal};
        }
        
        private void OnAddFileCompleted(object state) {
            if ((this.AddFileCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.AddFileCompleted(this, new AddFileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void AddFileAsync(string session, System.Guid guid, string checksum, string filename, Pelbevio.InTouch.InTouchService.Contracts.FileType type, System.Nullable<long> tonr, System.Nullable<long> tanr, System.Nullable<long> stnr, int length, System.Nullable<System.Guid> messageGuid) {
            this.AddFileAsync(session, guid, checksum, filename, type, tonr, tanr, stnr, length, messageGuid, null);
        }
        
        public void AddFileAsync(string session, System.Guid guid, string checksum, string filename, Pelbevio.InTouch.InTouchService.Contracts.FileType type, System.Nullable<long> tonr, System.Nullable<long> tanr, System.Nullable<long> stnr, int length, System.Nullable<System.Guid> messageGuid, object userState) {
            if ((this.onBeginAddFileDelegate == null)) {
                this.onBeginAddFileDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginAddFile);
            }
            if ((this.onEndAddFileDelegate == null)) {
                this.onEndAddFileDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndAddFile);
            }
            if ((this.onAddFileCompletedDelegate == null)) {
                this.onAddFileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnAddFileCompleted);
            }
            base.InvokeAsync(this.onBeginAddFileDelegate, new object[] {
                        session,
                        guid,
                        checksum,
                        filename,
                        type,
                        tonr,
                        tanr,
                        stnr,
                        length,
                        messageGuid}, this.onEndAddFileDelegate, this.onAddFileCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginUploadFileFinished(string session, System.Guid guid, string url, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUploadFileFinished(session, guid, url, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndUploadFileFinished(System.IAsyncResult result) {
            return base.Channel.EndUploadFileFinished(result);
        }
        
        private System.IAsyncResult OnBeginUploadFileFinished(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            System.Guid guid = ((System.Guid)(inValues[1]));
            string url = ((string)(inValues[2]));
            return ((IMobileService)(this)).BeginUploadFileFinished(session, guid, url, callback, asyncState);
        }
        
        private object[] OnEndUploadFileFinished(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndUploadFileFinished(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUploadFileFinishedCompleted(object state) {
            if ((this.UploadFileFinishedCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.UploadFileFinishedCompleted(this, new UploadFileFinishedCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UploadFileFinishedAsync(string session, System.Guid guid, string url) {
            this.UploadFileFinishedAsync(session, guid, url, null);
        }
        
        public void UploadFileFinishedAsync(string session, System.Guid guid, string url, object userState) {
            if ((this.onBeginUploadFileFinishedDelegate == null)) {
                this.onBeginUploadFileFinishedDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginUploadFileFinished);
            }
            if ((this.onEndUploadFileFinishedDelegate == null)) {
                this.onEndUploadFileFinishedDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndUploadFileFinished);
            }
            if ((this.onUploadFileFinishedCompletedDelegate == null)) {
                this.onUploadFileFinishedCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUploadFileFinishedCompleted);
            }
            base.InvokeAsync(this.onBeginUploadFileFinishedDelegate, new object[] {
                        session,
                        guid,
                        url}, this.onEndUploadFileFinishedDelegate, this.onUploadFileFinishedCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginDeleteFile(string session, System.Guid guid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteFile(session, guid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndDeleteFile(System.IAsyncResult result) {
            return base.Channel.EndDeleteFile(result);
        }
        
        private System.IAsyncResult OnBeginDeleteFile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            System.Guid guid = ((System.Guid)(inValues[1]));
            return ((IMobileService)(this)).BeginDeleteFile(session, guid, callback, asyncState);
        }
        
        private object[] OnEndDeleteFile(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndDeleteFile(result);
            return new object[] {
                    retVal};
        }
        
        private void OnDeleteFileCompleted(object state) {
            if ((this.DeleteFileCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteFileCompleted(this, new DeleteFileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void DeleteFileAsync(string session, System.Guid guid) {
            this.DeleteFileAsync(session, guid, null);
        }
        
        public void DeleteFileAsync(string session, System.Guid guid, object userState) {
            if ((this.onBeginDeleteFileDelegate == null)) {
                this.onBeginDeleteFileDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginDeleteFile);
            }
            if ((this.onEndDeleteFileDelegate == null)) {
                this.onEndDeleteFileDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndDeleteFile);
            }
            if ((this.onDeleteFileCompletedDelegate == null)) {
                this.onDeleteFileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteFileCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteFileDelegate, new object[] {
                        session,
                        guid}, this.onEndDeleteFileDelegate, this.onDeleteFileCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginConnectivityTest(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginConnectivityTest(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndConnectivityTest(System.IAsyncResult result) {
            return base.Channel.EndConnectivityTest(result);
        }
        
        private System.IAsyncResult OnBeginConnectivityTest(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IMobileService)(this)).BeginConnectivityTest(callback, asyncState);
        }
        
        private object[] OnEndConnectivityTest(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndConnectivityTest(result);
            return new object[] {
                    retVal};
        }
        
        private void OnConnectivityTestCompleted(object state) {
            if ((this.ConnectivityTestCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.ConnectivityTestCompleted(this, new ConnectivityTestCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ConnectivityTestAsync() {
            this.ConnectivityTestAsync(null);
        }
        
        public void ConnectivityTestAsync(object userState) {
            if ((this.onBeginConnectivityTestDelegate == null)) {
                this.onBeginConnectivityTestDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginConnectivityTest);
            }
            if ((this.onEndConnectivityTestDelegate == null)) {
                this.onEndConnectivityTestDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndConnectivityTest);
            }
            if ((this.onConnectivityTestCompletedDelegate == null)) {
                this.onConnectivityTestCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnConnectivityTestCompleted);
            }
            base.InvokeAsync(this.onBeginConnectivityTestDelegate, null, this.onEndConnectivityTestDelegate, this.onConnectivityTestCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMobileService.BeginSendPushNotificationToken(string session, string token, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSendPushNotificationToken(session, token, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IMobileService.EndSendPushNotificationToken(System.IAsyncResult result) {
            return base.Channel.EndSendPushNotificationToken(result);
        }
        
        private System.IAsyncResult OnBeginSendPushNotificationToken(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string session = ((string)(inValues[0]));
            string token = ((string)(inValues[1]));
            return ((IMobileService)(this)).BeginSendPushNotificationToken(session, token, callback, asyncState);
        }
        
        private object[] OnEndSendPushNotificationToken(System.IAsyncResult result) {
            bool retVal = ((IMobileService)(this)).EndSendPushNotificationToken(result);
            return new object[] {
                    retVal};
        }
        
        private void OnSendPushNotificationTokenCompleted(object state) {
            if ((this.SendPushNotificationTokenCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.SendPushNotificationTokenCompleted(this, new SendPushNotificationTokenCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void SendPushNotificationTokenAsync(string session, string token) {
            this.SendPushNotificationTokenAsync(session, token, null);
        }
        
        public void SendPushNotificationTokenAsync(string session, string token, object userState) {
            if ((this.onBeginSendPushNotificationTokenDelegate == null)) {
                this.onBeginSendPushNotificationTokenDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginSendPushNotificationToken);
            }
            if ((this.onEndSendPushNotificationTokenDelegate == null)) {
                this.onEndSendPushNotificationTokenDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndSendPushNotificationToken);
            }
            if ((this.onSendPushNotificationTokenCompletedDelegate == null)) {
                this.onSendPushNotificationTokenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSendPushNotificationTokenCompleted);
            }
            base.InvokeAsync(this.onBeginSendPushNotificationTokenDelegate, new object[] {
                        session,
                        token}, this.onEndSendPushNotificationTokenDelegate, this.onSendPushNotificationTokenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IMobileService>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<IMobileService>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<IMobileService>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override IMobileService CreateChannel() {
            return new MobileServiceClientChannel(this);
        }
        
        private class MobileServiceClientChannel : System.ServiceModel.ClientBase<IMobileService>.ChannelBase<IMobileService>, IMobileService {
            
            public MobileServiceClientChannel(System.ServiceModel.ClientBase<IMobileService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginSendGpsDatas(byte[] csvListCompressed, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = csvListCompressed;
                return base.BeginInvoke("SendGpsDatas", _args, callback, asyncState);
            }
            
            public bool EndSendGpsDatas(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("SendGpsDatas", _args, result)));
            }
            
            public System.IAsyncResult BeginSendDrivingPeriod(string session, System.DateTimeOffset timestamp, int status, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = session;
                _args[1] = timestamp;
                _args[2] = status;
                return base.BeginInvoke("SendDrivingPeriod", _args, callback, asyncState);
            }
            
            public bool EndSendDrivingPeriod(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("SendDrivingPeriod", _args, result)));
            }
            
            public System.IAsyncResult BeginSendStationStatusAdv(string session, int tour, int station, System.DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[10];
                _args[0] = session;
                _args[1] = tour;
                _args[2] = station;
                _args[3] = timestamp;
                _args[4] = status;
                _args[5] = detailXml;
                _args[6] = wab1;
                _args[7] = wab2;
                _args[8] = checklist;
                _args[9] = loadingUnitsExchange;
                return base.BeginInvoke("SendStationStatusAdv", _args, callback, asyncState);
            }
            
            public bool EndSendStationStatusAdv(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("SendStationStatusAdv", _args, result)));
            }
            
            public System.IAsyncResult BeginSendTourStatus(string session, int tour, System.DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[7];
                _args[0] = session;
                _args[1] = tour;
                _args[2] = timestamp;
                _args[3] = detailXml;
                _args[4] = status;
                _args[5] = confirm;
                _args[6] = customData;
                return base.BeginInvoke("SendTourStatus", _args, callback, asyncState);
            }
            
            public bool EndSendTourStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("SendTourStatus", _args, result)));
            }
            
            public System.IAsyncResult BeginSendMessageStatus(string sessionStr, System.DateTimeOffset timestamp, int status, System.Guid guid, bool confirm, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[5];
                _args[0] = sessionStr;
                _args[1] = timestamp;
                _args[2] = status;
                _args[3] = guid;
                _args[4] = confirm;
                return base.BeginInvoke("SendMessageStatus", _args, callback, asyncState);
            }
            
            public bool EndSendMessageStatus(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("SendMessageStatus", _args, result)));
            }
            
            public System.IAsyncResult BeginSendMessage(string sessionStr, string text, System.DateTimeOffset timestamp, System.Guid guid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = sessionStr;
                _args[1] = text;
                _args[2] = timestamp;
                _args[3] = guid;
                return base.BeginInvoke("SendMessage", _args, callback, asyncState);
            }
            
            public bool EndSendMessage(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("SendMessage", _args, result)));
            }
            
            public System.IAsyncResult BeginGetModificationCounter(string session, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = session;
                return base.BeginInvoke("GetModificationCounter", _args, callback, asyncState);
            }
            
            public int EndGetModificationCounter(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((int)(base.EndInvoke("GetModificationCounter", _args, result)));
            }
            
            public System.IAsyncResult BeginGetNewToursCompressed(string session, int modificationCounter, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = session;
                _args[1] = modificationCounter;
                return base.BeginInvoke("GetNewToursCompressed", _args, callback, asyncState);
            }
            
            public byte[] EndGetNewToursCompressed(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((byte[])(base.EndInvoke("GetNewToursCompressed", _args, result)));
            }
            
            public System.IAsyncResult BeginLoggedIn(string session, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = session;
                return base.BeginInvoke("LoggedIn", _args, callback, asyncState);
            }
            
            public bool EndLoggedIn(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("LoggedIn", _args, result)));
            }
            
            public System.IAsyncResult BeginLoginAdv(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[9];
                _args[0] = company;
                _args[1] = companyPin;
                _args[2] = vehicleLogin;
                _args[3] = driverLogin;
                _args[4] = vehiclePin;
                _args[5] = deviceId;
                _args[6] = simId;
                _args[7] = version;
                _args[8] = forceLogin;
                return base.BeginInvoke("LoginAdv", _args, callback, asyncState);
            }
            
            public string EndLoginAdv(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("LoginAdv", _args, result)));
            }
            
            public System.IAsyncResult BeginVerifyCompany(int company, int companyPin, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = company;
                _args[1] = companyPin;
                return base.BeginInvoke("VerifyCompany", _args, callback, asyncState);
            }
            
            public bool EndVerifyCompany(out string url, System.IAsyncResult result) {
                object[] _args = new object[1];
                bool _result = ((bool)(base.EndInvoke("VerifyCompany", _args, result)));
                url = ((string)(_args[0]));
                return _result;
            }
            
            public System.IAsyncResult BeginGetClientUrl(int company, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = company;
                return base.BeginInvoke("GetClientUrl", _args, callback, asyncState);
            }
            
            public string EndGetClientUrl(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("GetClientUrl", _args, result)));
            }
            
            public System.IAsyncResult BeginLogoutSession(string session, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = session;
                return base.BeginInvoke("LogoutSession", _args, callback, asyncState);
            }
            
            public bool EndLogoutSession(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("LogoutSession", _args, result)));
            }
            
            public System.IAsyncResult BeginCheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = companyId;
                _args[1] = companyPin;
                _args[2] = vehicleLogin;
                _args[3] = driverLogin;
                _args[4] = vehiclePin;
                _args[5] = device;
                return base.BeginInvoke("CheckDuplicatedLogin", _args, callback, asyncState);
            }
            
            public string EndCheckDuplicatedLogin(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("CheckDuplicatedLogin", _args, result)));
            }
            
            public System.IAsyncResult BeginGetLastDrivingPeriod(string sessionStr, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = sessionStr;
                return base.BeginInvoke("GetLastDrivingPeriod", _args, callback, asyncState);
            }
            
            public int EndGetLastDrivingPeriod(out System.DateTimeOffset sinceTime, System.IAsyncResult result) {
                object[] _args = new object[1];
                int _result = ((int)(base.EndInvoke("GetLastDrivingPeriod", _args, result)));
                sinceTime = ((System.DateTimeOffset)(_args[0]));
                return _result;
            }
            
            public System.IAsyncResult BeginAddFile(string session, System.Guid guid, string checksum, string filename, Pelbevio.InTouch.InTouchService.Contracts.FileType type, System.Nullable<long> tonr, System.Nullable<long> tanr, System.Nullable<long> stnr, int length, System.Nullable<System.Guid> messageGuid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[10];
                _args[0] = session;
                _args[1] = guid;
                _args[2] = checksum;
                _args[3] = filename;
                _args[4] = type;
                _args[5] = tonr;
                _args[6] = tanr;
                _args[7] = stnr;
                _args[8] = length;
                _args[9] = messageGuid;
                return base.BeginInvoke("AddFile", _args, callback, asyncState);
            }
            
            public string EndAddFile(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("AddFile", _args, result)));
            }
            
            public System.IAsyncResult BeginUploadFileFinished(string session, System.Guid guid, string url, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = session;
                _args[1] = guid;
                _args[2] = url;
                return base.BeginInvoke("UploadFileFinished", _args, callback, asyncState);
            }
            
            public bool EndUploadFileFinished(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("UploadFileFinished", _args, result)));
            }
            
            public System.IAsyncResult BeginDeleteFile(string session, System.Guid guid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = session;
                _args[1] = guid;
                return base.BeginInvoke("DeleteFile", _args, callback, asyncState);
            }
            
            public bool EndDeleteFile(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("DeleteFile", _args, result)));
            }
            
            public System.IAsyncResult BeginConnectivityTest(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                return base.BeginInvoke("ConnectivityTest", _args, callback, asyncState);
            }
            
            public bool EndConnectivityTest(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("ConnectivityTest", _args, result)));
            }
            
            public System.IAsyncResult BeginSendPushNotificationToken(string session, string token, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = session;
                _args[1] = token;
                return base.BeginInvoke("SendPushNotificationToken", _args, callback, asyncState);
            }
            
            public bool EndSendPushNotificationToken(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("SendPushNotificationToken", _args, result)));
            }
        }
    }
}
