namespace Pelbevio.InTouch.InTouchService.Contracts
{
    public sealed class ImportantAppVersions
    {
        /// <summary>
        /// Versions equal to or higher than this one support the function to support mobile devices without available session ids during login.
        /// </summary>
        /// <remarks>
        /// Only the major and minor version should be considered. Suffixes should be ignored.
        /// </remarks>
        public static readonly string LackSessionIdSupported = "2.57";

        /// <summary>
        /// The version number will contain this part if it it is sent with a flavor other than standard.
        /// </summary>
        public static readonly string LiveVersionToken = "LIVE_";

        /// <summary>
        /// Large version and build values that no real version number is expected to exceed.
        /// </summary>
        public static readonly string MaxVersion = "9.9(999999)";

        /// <summary>
        /// A fixed version string with a large build number in brackets.
        /// </summary>
        public static readonly string DebugVersion = "1.0.0 (10000000)";
    }
}
