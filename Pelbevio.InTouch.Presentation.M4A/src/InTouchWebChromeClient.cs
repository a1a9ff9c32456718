namespace Pelbevio.InTouch.Presentation.M4A
{
    using System.Reflection;

    using Android.Webkit;

    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    /// The in touch web chrome client.
    /// </summary>
    internal class InTouchWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Logging
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The on console message.
        /// </summary>
        /// <param name="consoleMessage">
        /// The console message.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            // The format uses only slots 1 and 2, so the source id is passed but never logged.
            this.log.DebugFormat(
                "JS console>:{1} {2}", 
                consoleMessage.SourceId(), 
                consoleMessage.LineNumber(), 
                consoleMessage.Message());

            // Returning true marks the message as handled, so WebView does not log it as well.
            return true;
        }
    }
}
