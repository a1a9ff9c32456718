namespace Pelbevio.InTouch.XForms.Droid.Platform
{
	using Xamarin.Forms.Platform.Android;

	/// <summary>
	/// The web view client of the app's web pages (CustomWebViewRenderer); Xamarin.Forms' client does the page events.
	/// </summary>
	internal sealed class CustomFormsWebViewClient : FormsWebViewClient
	{
		public CustomFormsWebViewClient(WebViewRenderer renderer)
			: base(renderer)
		{
		}
	}
}
