namespace Pelbevio.InTouch.Presentation.M4A
{
    using System.Reflection;

    using Android.Graphics;
    using Android.Webkit;

    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    /// The in touch web view client.
    /// </summary>
    internal class InTouchWebViewClient : WebViewClient
    {
        /// <summary>
        /// Logging
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The web view.
        /// </summary>
        private readonly WebView webView;

        /// <summary>
        /// The prev y pos.
        /// </summary>
        private int prevPos;

        /// <summary>
        /// The page loaded.
        /// </summary>
        private bool pageLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="InTouchWebViewClient"/> class.
        /// </summary>
        /// <param name="webView">
        /// The page view.
        /// </param>
        /// <param name="prevPos">
        /// The prev Pos.
        /// </param>
        public InTouchWebViewClient(WebView webView, int prevPos)
        {
            // Remembers a scroll position, for example from a page shown before, and scrolls back
            // to it after each page load.
            this.log.DebugFormat("InTouchWebViewClient {0}", prevPos);

            this.webView = webView;
            this.prevPos = prevPos;
        }

        /// <summary>
        /// The on page finished.
        /// </summary>
        /// <param name="view">
        /// The view.
        /// </param>
        /// <param name="url">
        /// The url.
        /// </param>
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            this.pageLoaded = true;
            this.RestorePos();
        }

        /// <summary>
        /// The on page started.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="url">The url.</param>
        /// <param name="favicon">The favicon.</param>
        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            // Until the page has loaded, ScrollY is not trusted, so GetScrollY returns the stored
            // position.
            this.log.DebugFormat("OnPageStarted prevPos = {0} pageLoaded = {1} url = {2}", this.prevPos, this.pageLoaded, url);

            this.pageLoaded = false;
            base.OnPageStarted(view, url, favicon);
        }

        /// <summary>
        /// The get scroll y.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int GetScrollY()
        {
            this.log.DebugFormat("GetScrollY prevPos = {0} ScrollY = {1} pageLoaded {2}", this.prevPos, this.webView.ScrollY, this.pageLoaded);
            if (!this.pageLoaded)
            {
                return this.prevPos;
            }

            return this.webView.ScrollY;
        }

        public void SavePos()
        {
            this.prevPos = this.GetScrollY();
        }

        public void RestorePos()
        {
            // A zero or negative position means nothing is stored, so the view is not scrolled.
            if (this.prevPos > 0)
            {
                this.webView.ScrollTo(0, this.prevPos);
            }

            this.log.DebugFormat("RestorePos prevPos = {0} ScrollY = {1} pageLoaded {2}", this.prevPos, this.webView.ScrollY, this.pageLoaded);
        }
    }
}
