namespace Pelbevio.InTouch.XForms.Droid.ViewRenderers
{
	using System;

	using Android.Content;
	using Android.Webkit;

	using Java.Lang;

	using Pelbevio.InTouch.XForms.Droid.Platform;

	using Xamarin.Forms;
	using Xamarin.Forms.Platform.Android;

	/// <summary>
	/// The pdf web view renderer.
	/// </summary>
	internal sealed class PdfWebViewRenderer : WebViewRenderer
	{
		/// <summary>
		/// Event connector constant.
		/// </summary>
		private const string EventConnector = "\r\n      window.callCSharp = function (method, data) {\r\n        data === null || data === undefined ? window.jsBridge[method]() : window.jsBridge[method](data);\r\n      };\r\n      if (window.isInitialized()) window.callCSharp('Initialized');";

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfWebViewRenderer"/> class.
		/// </summary>
		/// <param name="context">The current context.</param>
		public PdfWebViewRenderer(Context context)
			: base(context)
		{
		}

		/// <inheritdoc />
		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement is not null)
			{
				// The bridge is removed under the same name it was added with, so the next element
				// registers a fresh one.
				this.Control.RemoveJavascriptInterface("jsBridge");
			}

			if (e.NewElement is null)
			{
				return;
			}

			// A transparent background lets the page behind show until the viewer draws.
			Control.SetBackgroundColor(Color.Transparent.ToAndroid());
			// The client injects EventConnector, which routes callCSharp calls through jsBridge
			// and sends Initialized at once if the viewer is already set up.
			Control.SetWebViewClient(new JavascriptWebViewClient(this, $"javascript: {EventConnector}"));
			Control.AddJavascriptInterface(new JavascriptBridge(this), "jsBridge");
			// The viewer is loaded from the app's bundled assets.
			Control.LoadUrl("file:///android_asset/pdfjs/web/viewer.html");
		}

		/// <summary>
		/// Java script callback.
		/// </summary>
		internal sealed class JavascriptCallback : Java.Lang.Object, IValueCallback
		{
			/// <summary>
			/// The callback.
			/// </summary>
			private readonly Action<string> callback;

			/// <summary>
			/// Initializes a new instance of the <see cref="JavascriptCallback"/> class.
			/// </summary>
			/// <param name="callback">The callback.</param>
			public JavascriptCallback(Action<string> callback) =>
				this.callback = callback;

			/// <inheritdoc />
			public void OnReceiveValue(Java.Lang.Object value) =>
				this.callback?.Invoke(System.Convert.ToString(value));
		}
	}
}
