// Stand-in for the PDF viewer page the app bundles in its assets (pdfjs/web/viewer.html, pdf.js with the app's
// script functions), as the web view runs it: it shows the document handed to readDocument (its first page at
// scale 1 in a view of an A4 page's size), lets the user fill form fields, and its buttons call the app's bridge
// (window.callCSharp: the bridged object's method exported under the name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Java.Interop;

namespace Android.Webkit
{
    public sealed class PdfViewerPage
    {
        private readonly WebView view;
        private bool connected;

        internal PdfViewerPage(WebView view) => this.view = view;

        /// <summary>The document shown (the bytes last read).</summary>
        public byte[] Document { get; private set; }

        /// <summary>The form fields the user filled since the document was read.</summary>
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();

        /// <summary>Whether the signature and form controls are offered.</summary>
        public bool EditingEnabled { get; private set; }

        public void Fill(string field, string value) => Fields[field] = value;

        /// <summary>Taps the viewer's button (EnableSignature, SaveSignature, ClearDocument, CloseDocument, ...); the bridge is called on its own thread, as Android's.</summary>
        public Task Press(string button) => Task.Run(() => Call(button));

        internal string Evaluate(string script)
        {
            if (script.Contains("window.callCSharp = function"))
            {
                connected = true;
                Press("Initialized");
                return null;
            }

            if (script.Contains("window.readDocument(\""))
            {
                var start = script.IndexOf('"') + 1;
                Document = Convert.FromBase64String(script.Substring(start, script.IndexOf('"', start) - start));
                Fields.Clear();
                return null;
            }

            if (script.Contains("window.toggleSignatureControls("))
                EditingEnabled = script.Contains("(true)");
            return script.Contains("window.isInitialized") ? "true"
                : script.Contains("window.hasFormsChanged()") ? (Fields.Count > 0 ? "true" : "false")
                : script.Contains("window.getUserViewCoordinates()") ? "\"0,0,0,0,1123,794,1,10,0,1,1\""
                : script.Contains("window.getAcroformFieldsValues()") ? "{" + string.Join(",", Fields.Select(f => $"\"{f.Key}\":\"{f.Value}\"")) + "}"
                : null;
        }

        private void Call(string method)
        {
            if (!connected || !view.JavascriptInterfaces.TryGetValue("jsBridge", out var bridge))
                return;
            bridge.GetType().GetMethods().Single(m => m.GetCustomAttribute<ExportAttribute>()?.Name == method).Invoke(bridge, null);
        }
    }
}
