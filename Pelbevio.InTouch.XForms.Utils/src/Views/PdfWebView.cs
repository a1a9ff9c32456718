/*
 * Hosts a JavaScript PDF viewer page inside a WebView and drives it from C# by evaluating calls to
 * functions the page defines on window. Query methods run those functions and turn their string
 * results into bools, raw strings or a field dictionary. LoadDocumentAsync sends a whole stream to
 * the page as base64. Messages coming back from the page go through Execute, which either stores
 * the password the page supplies or runs one of the bound commands on the main thread; the
 * "Initialized" message runs LoadPdfCommand.
 */
using Newtonsoft.Json;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Views
{
    public class PdfWebView : WebView
    {
        /// <summary>
        /// OneWayToSource means values written by Execute flow out to the bound view model, while
        /// changes on the view model side are not pushed into the view.
        /// </summary>
        public static readonly BindableProperty DocumentPasswordProperty = BindableProperty.Create(nameof(DocumentPassword), typeof(string), typeof(PdfWebView), defaultBindingMode: BindingMode.OneWayToSource, propertyChanged: null);
        public static readonly BindableProperty EnableSignatureCommandProperty = BindableProperty.Create(nameof(EnableSignatureCommand), typeof(ICustomCommand), typeof(PdfWebView), propertyChanged: null);
        public static readonly BindableProperty ClearDocumentCommandProperty = BindableProperty.Create(nameof(ClearDocumentCommand), typeof(ICustomCommand), typeof(PdfWebView), propertyChanged: null);
        public static readonly BindableProperty SaveSignatureCommandProperty = BindableProperty.Create(nameof(SaveSignatureCommand), typeof(ICustomCommand), typeof(PdfWebView), propertyChanged: null);
        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create(nameof(CloseCommand), typeof(ICustomCommand), typeof(PdfWebView), propertyChanged: null);
        public static readonly BindableProperty LoadPdfCommandProperty = BindableProperty.Create(nameof(LoadPdfCommand), typeof(ICustomCommand), typeof(PdfWebView), propertyChanged: null);
        public static readonly BindableProperty OpenExternalViewerCommandProperty = BindableProperty.Create(nameof(OpenExternalViewerCommand), typeof(ICustomCommand), typeof(PdfWebView), propertyChanged: null);

        public string DocumentPassword
        {
            get { return (string)GetValue(DocumentPasswordProperty); }
            set { SetValue(DocumentPasswordProperty, value); }
        }

        public ICustomCommand EnableSignatureCommand
        {
            get { return (ICustomCommand)GetValue(EnableSignatureCommandProperty); }
            set { SetValue(EnableSignatureCommandProperty, value); }
        }

        public ICustomCommand ClearDocumentCommand
        {
            get { return (ICustomCommand)GetValue(ClearDocumentCommandProperty); }
            set { SetValue(ClearDocumentCommandProperty, value); }
        }

        public ICustomCommand SaveSignatureCommand
        {
            get { return (ICustomCommand)GetValue(SaveSignatureCommandProperty); }
            set { SetValue(SaveSignatureCommandProperty, value); }
        }

        public ICustomCommand CloseCommand
        {
            get { return (ICustomCommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public ICustomCommand LoadPdfCommand
        {
            get { return (ICustomCommand)GetValue(LoadPdfCommandProperty); }
            set { SetValue(LoadPdfCommandProperty, value); }
        }

        public ICustomCommand OpenExternalViewerCommand
        {
            get { return (ICustomCommand)GetValue(OpenExternalViewerCommandProperty); }
            set { SetValue(OpenExternalViewerCommandProperty, value); }
        }

        public virtual async Task<bool> IsInitializedAsync()
        {
            // The `window.isInitialized &&` guard makes the script yield a falsy value instead of
            // throwing when the page has not defined the function yet. Any result TryParse
            // rejects, such as null or "undefined", ends up as false.
            if (bool.TryParse(await EvaluateJavaScriptAsync("window.isInitialized && window.isInitialized();"), out var isInitialized))
            {
                return isInitialized;
            }

            return false;
        }

        public virtual async Task<bool> HasFormsChangesAsync()
        {
            var result = await EvaluateJavaScriptAsync("window.hasFormsChanged();");
            // Unlike IsInitializedAsync, this uses bool.Parse, so a non-null result other than
            // "true" or "false" (case-insensitive) throws a FormatException.
            return result != null && bool.Parse(result);
        }

        public virtual Task<string> GetCurrentCoordinatesAsync()
        {
            // Returns the page's result string unparsed, so callers must interpret its format
            // themselves.
            return EvaluateJavaScriptAsync("window.getUserViewCoordinates();");
        }

        public virtual async Task<Dictionary<string, string>> GetAcroFormsFieldValuesAsync()
        {
            var value = await EvaluateJavaScriptAsync("window.getAcroformFieldsValues();");
            // A null or empty result yields an empty dictionary rather than null. Otherwise the
            // result must be a JSON object that maps field names to string values.
            return string.IsNullOrEmpty(value) ?
                new Dictionary<string, string>() :
                JsonConvert.DeserializeObject<Dictionary<string, string>>(value);
        }

        public Task CloseOverlaysAsync()
        {
            // The three calls run as one script, so if an earlier call throws in JavaScript, the
            // later ones do not run.
            return EvaluateJavaScriptAsync("PDFViewerApplication.findBar.close();" +
                "PDFViewerApplication.secondaryToolbar.close();" +
                "PDFViewerApplication.pdfSidebar.close();");
        }

        public Task SetEditingEnabledAsync(bool enabled)
        {
            // bool.ToString gives "True" or "False", so ToLower is needed to produce the
            // JavaScript literals true and false.
            return Device.InvokeOnMainThreadAsync(() => EvaluateJavaScriptAsync($"window.toggleSignatureControls({enabled.ToString().ToLower()});"));
        }

        public Task LoadDocumentAsync(Stream document)
        {
            return DeviceEx.InvokeOnMainThreadAsync(async () =>
            {
                // The whole stream is read into memory and embedded in a string literal. Base64
                // text contains no quotes or backslashes, so the literal needs no escaping.
                var docString = await document.ToBase64Async();
                return await EvaluateJavaScriptAsync($"window.readDocument(\"{docString}\");");
            });
        }

        /// <summary>
        /// Message names that match no case are ignored. The command tasks are started but not
        /// awaited, so Execute returns before the command runs, and any exception stays in the
        /// discarded task.
        /// </summary>
        public void Execute(string message, object body = null)
        {
            switch (message)
            {
                case "SetPassword":
                    // A null body clears the password; any other body is stored as its ToString,
                    // e.g. the string the page sent.
                    DocumentPassword = body != null ? body.ToString() : null;
                    break;

                case "EnableSignature":
                    DeviceEx.InvokeOnMainThreadAsync(() => EnableSignatureCommand.Execute(null));
                    break;

                case "ClearDocument":
                    DeviceEx.InvokeOnMainThreadAsync(() => ClearDocumentCommand.Execute(null));
                    break;

                case "SaveSignature":
                    DeviceEx.InvokeOnMainThreadAsync(() => SaveSignatureCommand.Execute(null));
                    break;

                case "CloseDocument":
                    DeviceEx.InvokeOnMainThreadAsync(() => CloseCommand.Execute(null));
                    break;

                case "OpenExternalViewer":
                    DeviceEx.InvokeOnMainThreadAsync(() => OpenExternalViewerCommand.Execute(null));
                    break;

                case "Initialized":
                    DeviceEx.InvokeOnMainThreadAsync(() => LoadPdfCommand.Execute(null));
                    break;
            }
        }
    }
}
