/*
 * Defines the route names of the REST service as string constants, covering send calls for GPS
 * data, driving periods, statuses and messages, session and login calls, file calls and XML
 * transfer calls. Apart from the two roots, each constant's value is exactly its own name, so the
 * route text and the identifier never differ.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Rest
{
    public static class Routes
    {
        /// <summary>
        /// Root is an empty relative route, while GlobalRoot starts with the tilde form of an
        /// application-relative path.
        /// </summary>
        public const string Root = "";
        public const string GlobalRoot = "~/";

        public const string SendGpsData = "SendGpsData";

        public const string SendDrivingPeriod = "SendDrivingPeriod";

        public const string SendStationStatus = "SendStationStatus";

        public const string SendTourStatus = "SendTourStatus";

        public const string SendMessageStatus = "SendMessageStatus";

        public const string SendMessage = "SendMessage";

        public const string SendStatus = "SendStatus";

        public const string GetModificationCounter = "GetModificationCounter";

        public const string GetSession = "GetSession";

        public const string LoggedIn = "LoggedIn";

        public const string Login = "Login";

        public const string LoginCompany = "LoginCompany";

        public const string GetClientUrl = "GetClientUrl";

        public const string LogoutSession = "LogoutSession";

        public const string CheckDuplicatedLogin = "CheckDuplicatedLogin";

        public const string GetLastDrivingPeriod = "GetLastDrivingPeriod";

        public const string AddFile = "AddFile";

        public const string UploadFileFinished = "UploadFileFinished";

        public const string DeleteFile = "DeleteFile";

        public const string SendPushNotificationToken = "SendPushNotificationToken";

        public const string IsLoginValid = "IsLoginValid";

        public const string GetServiceUrl = "GetServiceUrl";

        public const string SendXml = "SendXml";

        public const string GetXml = "GetXml";

        public const string GetFileList = "GetFileList";

        public const string GetUris = "GetUris";

        public const string RecalculateSession = "RecalculateSession";
    }
}
