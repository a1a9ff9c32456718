// Stand-in for the parts of Android's web view that the M4A app's report screen (ReportActivity) calls: its
// settings and chrome client, its saved state, and the report page it shows. There is no HTML or script engine:
// a form page loaded from a file (the report the company's files bring) is played by FormPage, which reads the
// page's fields and buttons from the file and calls the page's bridge objects as the page's handlers do. Also the
// bitmap's EraseColor of the report's signature control. Nothing is shown.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Android.OS;
using Java.Interop;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        NoCache = 2,
    }

    public sealed class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
    }

    public partial class WebView
    {
        public WebSettings Settings { get; } = new WebSettings();

        public WebChromeClient WebChromeClient { get; private set; }

        /// <summary>The form page loaded from a file, if the page shown is one.</summary>
        public FormPage Form { get; private set; }

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        /// <summary>The host keeps no history of pages: nothing goes into the state.</summary>
        public void SaveState(Bundle outState)
        {
        }

        private void OpenForm(string url) => Form = FormPage.Open(this, url);
    }

    /// <summary>
    /// A form page the web view loaded from a file (file://….html), played without a browser: its fields (input and
    /// img elements, by id) and its buttons (by their text) are read from the file. A test or person fills a field or
    /// taps a button, and the page runs the element's handler (onchange, onclick) where it calls a bridged object
    /// (Name.method('text', …, this.value)), on one bridge thread as Android's. Loading fills each field from the
    /// bridge's loadValue(id), as the report page's script does; the page's functions setValue(id, value) and
    /// setImage(id, path), which the app calls back, show a field's value.
    /// </summary>
    public sealed class FormPage
    {
        private static readonly Regex Call = new Regex(@"^\s*(\w+)\.(\w+)\((.*)\)\s*;?\s*$");
        private static readonly Regex Argument = new Regex(@"'([^']*)'|this\.value");
        private static readonly Regex Function = new Regex(@"^\s*(setValue|setImage)\((.*)\)\s*;?\s*$");
        private static readonly Regex Literal = new Regex(@"""(?:[^""\\]|\\.)*""");
        private readonly WebView view;
        private readonly List<XElement> fields;
        private readonly List<XElement> buttons;
        private readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();
        private readonly object bridgeThread = new object();
        private Task last = Task.CompletedTask;

        private FormPage(WebView view, XDocument page)
        {
            this.view = view;
            var elements = page.Descendants().ToList();
            Title = elements.FirstOrDefault(e => e.Name.LocalName == "title")?.Value;
            fields = elements.Where(e => (e.Name.LocalName == "input" || e.Name.LocalName == "img") && e.Attribute("id") != null).ToList();
            buttons = elements.Where(e => e.Name.LocalName == "button").ToList();
            Loaded = Run(() =>
            {
                foreach (var field in fields)
                    values[(string)field.Attribute("id")] = (string)Bridge("InTouchApi", "loadValue", (string)field.Attribute("id")) ?? string.Empty;
            });
        }

        public string Title { get; }

        /// <summary>Done once the page's load has filled its fields.</summary>
        public Task Loaded { get; }

        /// <summary>What each field shows (an image: its file's path), by the field's id.</summary>
        public IReadOnlyDictionary<string, string> Fields => values;

        /// <summary>The texts of the page's buttons.</summary>
        public IEnumerable<string> Buttons => buttons.Select(b => b.Value.Trim());

        /// <summary>Types the value into the field and leaves it (its onchange runs); done when the handler has run.</summary>
        public Task Fill(string id, string value)
        {
            var field = fields.Single(f => (string)f.Attribute("id") == id);
            values[id] = value;
            return Handle((string)field.Attribute("onchange"), value);
        }

        /// <summary>Taps the button with the text (its onclick runs); done when the handler has run.</summary>
        public Task Tap(string text) => Handle((string)buttons.Single(b => b.Value.Trim() == text).Attribute("onclick"), null);

        internal static FormPage Open(WebView view, string url)
        {
            if (!url.StartsWith("file://", StringComparison.Ordinal) || !url.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
                return null;
            var path = new System.Uri(url).LocalPath;
            try
            {
                return File.Exists(path) ? new FormPage(view, XDocument.Load(path)) : null;
            }
            catch (XmlException)
            {
                // Not a page this stand-in reads.
                return null;
            }
        }

        internal string Evaluate(string script)
        {
            var function = Function.Match(script);
            if (!function.Success)
                return null;
            var arguments = Literal.Matches(function.Groups[2].Value).Select(m => JsonSerializer.Deserialize<string>(m.Value)).ToList();
            values[arguments[0]] = arguments.ElementAtOrDefault(1) ?? string.Empty;
            return null;
        }

        private Task Handle(string handler, string value)
        {
            var call = handler == null ? null : Call.Match(handler);
            if (call == null || !call.Success)
                return Task.CompletedTask;
            var arguments = Argument.Matches(call.Groups[3].Value).Select(a => a.Value == "this.value" ? value : a.Groups[1].Value).ToArray();
            return Run(() => Bridge(call.Groups[1].Value, call.Groups[2].Value, arguments));
        }

        /// <summary>Runs the script's work on the bridge thread, after what runs there now.</summary>
        private Task Run(Action action)
        {
            lock (bridgeThread)
                return last = last.ContinueWith(t => action(), TaskScheduler.Default);
        }

        private object Bridge(string name, string method, params string[] arguments)
        {
            if (!view.JavascriptInterfaces.TryGetValue(name, out var bridge))
                return null;
            return bridge.GetType().GetMethods().Single(m => m.GetCustomAttribute<ExportAttribute>()?.Name == method).Invoke(bridge, arguments);
        }
    }
}

namespace Android.Graphics
{
    public sealed partial class Bitmap
    {
        /// <summary>Fills the bitmap with the colour.</summary>
        public void EraseColor(Color color) => Array.Fill(Pixels, color.Argb);
    }
}
