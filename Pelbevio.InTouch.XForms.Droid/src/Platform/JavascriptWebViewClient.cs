namespace Pelbevio.InTouch.XForms.Droid.Platform
{
	using Android.Webkit;

	using Xamarin.Forms.Platform.Android;

	/// <summary>
	/// Runs the given script in each page once it has loaded (PdfWebViewRenderer connects the viewer's calls to its bridge so).
	/// </summary>
	internal sealed class JavascriptWebViewClient : FormsWebViewClient
	{
		private readonly string javascript;

		public JavascriptWebViewClient(WebViewRenderer renderer, string javascript)
			: base(renderer)
		{
			this.javascript = javascript;
		}

		public override void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);
			view.EvaluateJavascript(this.javascript, null);
		}
	}
}
