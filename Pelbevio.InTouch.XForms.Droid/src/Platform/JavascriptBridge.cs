/*
 * Exposes named methods to the JavaScript of a PDF web view and forwards each call, under the same
 * name, to the PdfWebView element behind the renderer. The renderer is held only through a weak
 * reference, so the bridge does not keep it alive. Once the renderer has been collected, or its
 * element is not a PdfWebView, a call does nothing. Android runs JavaScript interface methods on a
 * WebView background thread rather than the UI thread.
 */
using Android.Webkit;
using Java.Interop;
using Pelbevio.InTouch.XForms.Droid.ViewRenderers;
using Pelbevio.InTouch.XForms.Utils.Views;
using System;
using Xamarin.Forms.Platform.Android;

namespace Pelbevio.InTouch.XForms.Droid.Platform
{
	internal sealed class JavascriptBridge : Java.Lang.Object
	{
		private readonly WeakReference<PdfWebViewRenderer?> pdfRenderer;

		public JavascriptBridge(PdfWebViewRenderer pdfRenderer)
		{
			this.pdfRenderer = new WeakReference<PdfWebViewRenderer?>(pdfRenderer);
		}
		/// <summary>
		/// JavascriptInterface together with Export makes the method callable from page script
		/// under the exported name.
		/// </summary>
		[JavascriptInterface]
		[Export("SetPassword")]
		public void SetPassword(string data)
		{
			// The cast exposes the Forms Element, and the pattern check binds it as pdfWebView for
			// the call below.
			if (this.pdfRenderer is null || !this.pdfRenderer.TryGetTarget(out var renderer) || ((VisualElementRenderer<Xamarin.Forms.WebView>)renderer).Element is not PdfWebView pdfWebView)
			{
				return;
			}

			// Only SetPassword passes a value along; every other method here sends null as data.
			pdfWebView.Execute("SetPassword", data);
		}
		[JavascriptInterface]
		[Export("EnableSignature")]
		public void EnableSignature()
		{
			if (this.pdfRenderer is null || !this.pdfRenderer.TryGetTarget(out var renderer) || ((VisualElementRenderer<Xamarin.Forms.WebView>)renderer).Element is not PdfWebView pdfWebView)
			{
				return;
			}

			pdfWebView.Execute("EnableSignature", null);
		}
		[JavascriptInterface]
		[Export("ClearDocument")]
		public void ClearDocument()
		{
			if (this.pdfRenderer is null || !this.pdfRenderer.TryGetTarget(out var renderer) || ((VisualElementRenderer<Xamarin.Forms.WebView>)renderer).Element is not PdfWebView pdfWebView)
			{
				return;
			}

			pdfWebView.Execute("ClearDocument", null);
		}
		[JavascriptInterface]
		[Export("SaveSignature")]
		public void SaveSignature()
		{
			if (this.pdfRenderer is null || !this.pdfRenderer.TryGetTarget(out var renderer) || ((VisualElementRenderer<Xamarin.Forms.WebView>)renderer).Element is not PdfWebView pdfWebView)
			{
				return;
			}

			pdfWebView.Execute("SaveSignature", null);
		}
		[JavascriptInterface]
		[Export("CloseDocument")]
		public void CloseDocument()
		{
			if (this.pdfRenderer is null || !this.pdfRenderer.TryGetTarget(out var renderer) || ((VisualElementRenderer<Xamarin.Forms.WebView>)renderer).Element is not PdfWebView pdfWebView)
			{
				return;
			}

			pdfWebView.Execute("CloseDocument", null);
		}
		[JavascriptInterface]
		[Export("OpenExternalViewer")]
		public void OpenExternalViewer()
		{
			if (this.pdfRenderer is null || !this.pdfRenderer.TryGetTarget(out var renderer) || ((VisualElementRenderer<Xamarin.Forms.WebView>)renderer).Element is not PdfWebView pdfWebView)
			{
				return;
			}

			pdfWebView.Execute("OpenExternalViewer", null);
		}
		[JavascriptInterface]
		[Export("Initialized")]
		public void Initialized()
		{
			if (this.pdfRenderer is null || !this.pdfRenderer.TryGetTarget(out var renderer) || ((VisualElementRenderer<Xamarin.Forms.WebView>)renderer).Element is not PdfWebView pdfWebView)
			{
				return;
			}

			pdfWebView.Execute("Initialized", null);
		}
	}
}
