/*
 * Message key strings, each equal to its member name, so the values stay distinct just as the
 * member names do.
 */
namespace Pelbevio.InTouch.Contracts
{
    public static class InTouchMessages
    {
        public const string ApplicationOnSleep = "ApplicationOnSleep";

        public const string OptionalSsccViewUnloadingChanged = "OptionalSsccViewUnloadingChanged";

        public const string UpdateDocuments = "UpdateDocuments";

        public const string RefreshAttachments = "RefreshAttachments";
    }
}
