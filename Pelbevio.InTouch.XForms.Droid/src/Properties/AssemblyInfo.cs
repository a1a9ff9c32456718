using Pelbevio.InTouch.XForms.Droid.Dependencies;
using Pelbevio.InTouch.XForms.Droid.ViewRenderers;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;

// The platform's ILocalize (DependencyService) and the renderers of the controls they handle.
[assembly: Dependency(typeof(Localize))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryViewRenderer))]
[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ExtendedEntryViewRenderer))]
[assembly: ExportRenderer(typeof(ExtendedEditor), typeof(ExtendedEditorViewRenderer))]
[assembly: ExportRenderer(typeof(ExtendedButton), typeof(ExtendedButtonRenderer))]
[assembly: ExportRenderer(typeof(HtmlLabel), typeof(HtmlLabelRenderer))]
[assembly: ExportRenderer(typeof(Slider), typeof(CustomSliderRenderer))]
[assembly: ExportRenderer(typeof(WebView), typeof(CustomWebViewRenderer))]
[assembly: ExportRenderer(typeof(PdfWebView), typeof(PdfWebViewRenderer))]
