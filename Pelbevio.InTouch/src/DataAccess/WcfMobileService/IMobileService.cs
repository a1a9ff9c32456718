namespace Pelbevio.InTouch.DataAccess.WcfMobileService {
    using Pelbevio.InTouch.InTouchService.Contracts;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://intouch.pelbevio.example/", ConfigurationName="Pelbevio.InTouch.DataAccess.WcfMobileService.IMobileService")]
    public interface IMobileService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/SendGpsDatas", ReplyAction="http://intouch.pelbevio.example/IMobileService/SendGpsDatasResponse")]
        System.IAsyncResult BeginSendGpsDatas(byte[] csvListCompressed, System.AsyncCallback callback, object asyncState);

        bool EndSendGpsDatas(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/SendDrivingPeriod", ReplyAction="http://intouch.pelbevio.example/IMobileService/SendDrivingPeriodResponse")]
        System.IAsyncResult BeginSendDrivingPeriod(string session, System.DateTimeOffset timestamp, int status, System.AsyncCallback callback, object asyncState);

        bool EndSendDrivingPeriod(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/SendStationStatusAdv", ReplyAction="http://intouch.pelbevio.example/IMobileService/SendStationStatusAdvResponse")]
        System.IAsyncResult BeginSendStationStatusAdv(string session, int tour, int station, System.DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string checklist, string loadingUnitsExchange, System.AsyncCallback callback, object asyncState);

        bool EndSendStationStatusAdv(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/SendTourStatus", ReplyAction="http://intouch.pelbevio.example/IMobileService/SendTourStatusResponse")]
        System.IAsyncResult BeginSendTourStatus(string session, int tour, System.DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData, System.AsyncCallback callback, object asyncState);

        bool EndSendTourStatus(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/SendMessageStatus", ReplyAction="http://intouch.pelbevio.example/IMobileService/SendMessageStatusResponse")]
        System.IAsyncResult BeginSendMessageStatus(string sessionStr, System.DateTimeOffset timestamp, int status, System.Guid guid, bool confirm, System.AsyncCallback callback, object asyncState);

        bool EndSendMessageStatus(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/SendMessage", ReplyAction="http://intouch.pelbevio.example/IMobileService/SendMessageResponse")]
        System.IAsyncResult BeginSendMessage(string sessionStr, string text, System.DateTimeOffset timestamp, System.Guid guid, System.AsyncCallback callback, object asyncState);

        bool EndSendMessage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/GetModificationCounter", ReplyAction="http://intouch.pelbevio.example/IMobileService/GetModificationCounterResponse")]
        System.IAsyncResult BeginGetModificationCounter(string session, System.AsyncCallback callback, object asyncState);

        int EndGetModificationCounter(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/GetNewToursCompressed", ReplyAction="http://intouch.pelbevio.example/IMobileService/GetNewToursCompressedResponse")]
        System.IAsyncResult BeginGetNewToursCompressed(string session, int modificationCounter, System.AsyncCallback callback, object asyncState);

        byte[] EndGetNewToursCompressed(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/LoggedIn", ReplyAction="http://intouch.pelbevio.example/IMobileService/LoggedInResponse")]
        System.IAsyncResult BeginLoggedIn(string session, System.AsyncCallback callback, object asyncState);

        bool EndLoggedIn(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/LoginAdv", ReplyAction="http://intouch.pelbevio.example/IMobileService/LoginAdvResponse")]
        System.IAsyncResult BeginLoginAdv(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string deviceId, string simId, string version, bool forceLogin, System.AsyncCallback callback, object asyncState);

        string EndLoginAdv(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/VerifyCompany", ReplyAction="http://intouch.pelbevio.example/IMobileService/VerifyCompanyResponse")]
        System.IAsyncResult BeginVerifyCompany(int company, int companyPin, System.AsyncCallback callback, object asyncState);

        bool EndVerifyCompany(out string url, System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/GetClientUrl", ReplyAction="http://intouch.pelbevio.example/IMobileService/GetClientUrlResponse")]
        System.IAsyncResult BeginGetClientUrl(int company, System.AsyncCallback callback, object asyncState);

        string EndGetClientUrl(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/LogoutSession", ReplyAction="http://intouch.pelbevio.example/IMobileService/LogoutSessionResponse")]
        System.IAsyncResult BeginLogoutSession(string session, System.AsyncCallback callback, object asyncState);

        bool EndLogoutSession(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/CheckDuplicatedLogin", ReplyAction="http://intouch.pelbevio.example/IMobileService/CheckDuplicatedLoginResponse")]
        System.IAsyncResult BeginCheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device, System.AsyncCallback callback, object asyncState);

        string EndCheckDuplicatedLogin(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/GetLastDrivingPeriod", ReplyAction="http://intouch.pelbevio.example/IMobileService/GetLastDrivingPeriodResponse")]
        System.IAsyncResult BeginGetLastDrivingPeriod(string sessionStr, System.AsyncCallback callback, object asyncState);

        int EndGetLastDrivingPeriod(out System.DateTimeOffset sinceTime, System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/AddFile", ReplyAction="http://intouch.pelbevio.example/IMobileService/AddFileResponse")]
        System.IAsyncResult BeginAddFile(string session, System.Guid guid, string checksum, string filename, Pelbevio.InTouch.InTouchService.Contracts.FileType type, System.Nullable<long> tonr, System.Nullable<long> tanr, System.Nullable<long> stnr, int length, System.Nullable<System.Guid> messageGuid, System.AsyncCallback callback, object asyncState);

        string EndAddFile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/UploadFileFinished", ReplyAction="http://intouch.pelbevio.example/IMobileService/UploadFileFinishedResponse")]
        System.IAsyncResult BeginUploadFileFinished(string session, System.Guid guid, string url, System.AsyncCallback callback, object asyncState);

        bool EndUploadFileFinished(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/DeleteFile", ReplyAction="http://intouch.pelbevio.example/IMobileService/DeleteFileResponse")]
        System.IAsyncResult BeginDeleteFile(string session, System.Guid guid, System.AsyncCallback callback, object asyncState);

        bool EndDeleteFile(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/ConnectivityTest", ReplyAction="http://intouch.pelbevio.example/IMobileService/ConnectivityTestResponse")]
        System.IAsyncResult BeginConnectivityTest(System.AsyncCallback callback, object asyncState);

        bool EndConnectivityTest(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://intouch.pelbevio.example/IMobileService/SendPushNotificationToken", ReplyAction="http://intouch.pelbevio.example/IMobileService/SendPushNotificationTokenResponse" +
            "")]
        System.IAsyncResult BeginSendPushNotificationToken(string session, string token, System.AsyncCallback callback, object asyncState);

        bool EndSendPushNotificationToken(System.IAsyncResult result);
    }
}
