namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using Android.Content;

	using Pelbevio.InTouch.XForms.Droid.Platform;

	using Xamarin.Forms.Platform.Android;

	using XamForms = Xamarin.Forms;

	/// <summary>
	/// Custom web view renderer.
	/// </summary>
	internal sealed class CustomWebViewRenderer : WebViewRenderer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomWebViewRenderer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public CustomWebViewRenderer(Context context)
			: base(context)
		{
		}

		/// <inheritdoc />
		protected override void OnElementChanged(ElementChangedEventArgs<XamForms.WebView> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement is not null)
			{
				// The client is replaced only when an element is attached.
				this.Control.SetWebViewClient(new CustomFormsWebViewClient(this));
			}
		}
	}
}
