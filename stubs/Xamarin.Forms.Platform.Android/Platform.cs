// Stand-in for Xamarin.Forms' Android activity (FormsAppCompatActivity), the platform extensions and the
// renderer base classes. Pages are not rendered: the loaded application's elements are marked platform-enabled
// so that they lay out and show their alerts, and the activity's lifecycle starts, sleeps and resumes the app.
// While the activity is resumed, the pages that come into view get Appearing and those that leave it Disappearing,
// as the page renderers send them: the main page, the top modal page, a navigation page's and a tabbed page's
// current page. A navigation page's push or pop, as the modal stack's, is done on a later turn of the main loop.
// Web views (web content runs on the Android host's web view) get their registered renderer.
// A VIEW intent with a data uri (the one that starts it, or a new one) goes to the app as an app link.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using global::Android.Content;
using global::Android.OS;
using global::Android.Text;
using global::Android.Text.Method;
using AndroidX.AppCompat.App;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using AView = global::Android.Views.View;
using FormsApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color)
        {
            if (color.IsDefault)
                return global::Android.Graphics.Color.Transparent;
            int Byte(double v) => (int)Math.Round(Math.Clamp(v, 0, 1) * 255);
            return new global::Android.Graphics.Color((Byte(color.A) << 24) | (Byte(color.R) << 16) | (Byte(color.G) << 8) | Byte(color.B));
        }
    }

    public static class Platform
    {
        internal static readonly ConditionalWeakTable<VisualElement, AView> Renderers = new ConditionalWeakTable<VisualElement, AView>();

        /// <summary>
        /// Only web views get a renderer in this stub (in Enable), so any other element gives null,
        /// whereas Xamarin.Forms returns the renderer of every rendered element.
        /// </summary>
        public static AView GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;
    }

    public class FormsAppCompatActivity : AppCompatActivity
    {
        private readonly List<Page> shown = new List<Page>();
        private FormsApplication application;
        private bool started;
        private bool sleeping;
        private bool resumed;

        /// <summary>
        /// Stored only: nothing here inflates a tab layout or toolbar from these ids, whereas
        /// Xamarin.Forms uses them for tabbed and navigation pages.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(FormsApplication application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            FormsApplication.Current = application;
            application.NavigationProxy.Inner = new ModalNavigation();
            application.DescendantAdded += (s, e) => Enable(e.Element);
            application.ModalPushing += (s, e) => Enable(e.Modal);
            application.ModalPushed += (s, e) => UpdateShownPages();
            application.ModalPopped += (s, e) => UpdateShownPages();
            application.PropertyChanged += OnApplicationPropertyChanged;
            Enable(application);
            UpdateSoftInputMode();
            SendAppLink(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            SendAppLink(intent);
        }

        private void SendAppLink(Intent intent)
        {
            if (intent?.Action == Intent.ActionView && intent.Data != null)
                application?.SendOnAppLinkRequestReceived(new Uri(intent.Data.ToString()));
        }

        public override void OnBackPressed()
        {
            var page = application?.MainPage;
            var modal = page?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    page.Navigation.PopModalAsync();
                return;
            }

            if (page?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }

        protected override void OnResume()
        {
            base.OnResume();
            resumed = true;
            UpdateShownPages();
        }

        protected override void OnPause()
        {
            base.OnPause();
            resumed = false;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null)
                return;
            if (!started)
            {
                started = true;
                application.SendStart();
            }
            else if (sleeping)
            {
                sleeping = false;
                application.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (started && !sleeping)
            {
                sleeping = true;
                application.SendSleep();
            }
        }

        /// <summary>Marks the element and its logical descendants as shown on the platform.</summary>
        private void Enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is WebView web && Platform.GetRenderer(web) == null)
            {
                var renderer = (WebViewRenderer)Activator.CreateInstance(Internals.Registrar.Registered.GetHandlerType(web.GetType()) ?? typeof(WebViewRenderer), this);
                Platform.Renderers.Add(web, renderer);
                renderer.SetElement(web);
            }

            if (element is NavigationPage || element is MultiPage<Page> || element is FlyoutPage)
            {
                element.PropertyChanged -= OnContainerPropertyChanged;
                element.PropertyChanged += OnContainerPropertyChanged;
            }

            if (element is INavigationPageController navigation)
            {
                navigation.PushRequested -= OnNavigationRequested;
                navigation.PushRequested += OnNavigationRequested;
                navigation.PopRequested -= OnNavigationRequested;
                navigation.PopRequested += OnNavigationRequested;
                navigation.PopToRootRequested -= OnNavigationRequested;
                navigation.PopToRootRequested += OnNavigationRequested;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        /// <summary>As the navigation page's renderer does (its fragment transition's timer), a push or pop is done on a later turn of the main loop.</summary>
        private static void OnNavigationRequested(object sender, Internals.NavigationRequestedEventArgs e) => e.Task = Device.InvokeOnMainThreadAsync(() => true);

        private void OnContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NavigationPage.CurrentPage) || e.PropertyName == nameof(FlyoutPage.Detail))
                UpdateShownPages();
        }

        /// <summary>
        /// The pages in view: the top modal page (else the main page) and, inside it, each container's current page.
        /// Those no longer in view disappear (innermost first), those new in view appear (outermost first).
        /// </summary>
        private void UpdateShownPages()
        {
            if (!resumed || application == null)
                return;
            var now = new List<Page>();
            for (var page = application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage; page != null;)
            {
                now.Add(page);
                page = page is NavigationPage navigation ? navigation.CurrentPage : page is MultiPage<Page> tabs ? tabs.CurrentPage : (page as FlyoutPage)?.Detail;
            }

            foreach (var page in Enumerable.Reverse(shown).Except(now).ToList())
                page.SendDisappearing();
            foreach (var page in now.Except(shown))
                page.SendAppearing();
            shown.Clear();
            shown.AddRange(now);
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FormsApplication.MainPage) && application.MainPage != null)
            {
                Enable(application.MainPage);
                UpdateShownPages();
            }
            else if (e.PropertyName == PlatformConfiguration.AndroidSpecific.Application.WindowSoftInputModeAdjustProperty.PropertyName)
                UpdateSoftInputMode();
        }

        private void UpdateSoftInputMode() =>
            Window.SetSoftInputMode(application.On<PlatformConfiguration.Android>().GetWindowSoftInputModeAdjust() == WindowSoftInputModeAdjust.Pan
                ? global::Android.Views.SoftInput.AdjustPan
                : global::Android.Views.SoftInput.AdjustResize);
    }

    /// <summary>The platform's modal pages: a push or pop is done once the page is presented or gone, on a later turn of the main loop.</summary>
    internal sealed class ModalNavigation : INavigation
    {
        private readonly List<Page> modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => modals;
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// The animated argument is ignored and nothing is drawn, whereas Xamarin.Forms presents
        /// the modal page's renderer, animated when asked.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated)
        {
            modals.Add(page);
            return Device.InvokeOnMainThreadAsync(() => { });
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals.Last();
            modals.Remove(page);
            return Device.InvokeOnMainThreadAsync(() => page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");
        public void RemovePage(Page page) => throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
    }

    internal static class Elements
    {
        /// <summary>Puts the new element in the field and moves the change handler over to it.</summary>
        internal static ElementChangedEventArgs<T> Swap<T>(ref T field, T element, PropertyChangedEventHandler changed) where T : Element
        {
            var old = field;
            if (old != null)
                old.PropertyChanged -= changed;
            field = element;
            if (element != null)
                element.PropertyChanged += changed;
            return new ElementChangedEventArgs<T>(old, element);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class FormsTextView : global::Android.Widget.TextView
    {
        public FormsTextView(Context context) : base(context) { }
    }

    /// <summary>Follows one element: SetElement raises OnElementChanged, the element's changes OnElementPropertyChanged.</summary>
    public abstract class VisualElementRenderer<TElement> : FormsViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        private TElement element;

        public TElement Element => element;

        public void SetElement(TElement element) => OnElementChanged(Elements.Swap(ref this.element, element, OnElementPropertyChanged));

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && element != null)
                element.PropertyChanged -= OnElementPropertyChanged;
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (Control == null && e.NewElement != null)
                SetNativeControl(CreateNativeControl());
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);

        protected virtual NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes) =>
            DigitsKeyListener.GetInstance(inputTypes.HasFlag(InputTypes.NumberFlagSigned), inputTypes.HasFlag(InputTypes.NumberFlagDecimal));

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Only the numeric keyboard's key listener is set; the entry's text, placeholder and
            // other properties are not copied to the edit text, as Xamarin.Forms does.
            if (e.NewElement?.Keyboard == Keyboard.Numeric)
                Control.KeyListener = GetDigitsKeyListener(InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal);
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class SliderRenderer : ViewRenderer<Slider, global::Android.Widget.SeekBar>
    {
        public SliderRenderer(Context context) : base(context) { }

        protected override global::Android.Widget.SeekBar CreateNativeControl() => new global::Android.Widget.SeekBar(Context);
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override global::Android.Webkit.WebView CreateNativeControl() => new global::Android.Webkit.WebView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                ((IWebViewController)e.OldElement).EvaluateJavaScriptRequested -= EvaluateJavaScript;
            if (e.NewElement != null)
                ((IWebViewController)e.NewElement).EvaluateJavaScriptRequested += EvaluateJavaScript;
            // Only a URL source is loaded; an HtmlWebViewSource loads nothing here, whereas
            // Xamarin.Forms loads its HTML with its base URL.
            if (e.NewElement?.Source is UrlWebViewSource source)
                Control.LoadUrl(source.Url);
        }

        private Task<string> EvaluateJavaScript(string script)
        {
            var result = new JavascriptResult();
            Control.EvaluateJavascript(script, result);
            return result.Result.Task;
        }

        private sealed class JavascriptResult : Java.Lang.Object, global::Android.Webkit.IValueCallback
        {
            public TaskCompletionSource<string> Result { get; } = new TaskCompletionSource<string>();

            public void OnReceiveValue(Java.Lang.Object value) => Result.TrySetResult(value?.ToString());
        }
    }

    /// <summary>
    /// Has no navigation callbacks, so page loads raise no Navigating or Navigated events, unlike
    /// the Xamarin.Forms client.
    /// </summary>
    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        public FormsWebViewClient(WebViewRenderer renderer) => Renderer = renderer;

        protected WebViewRenderer Renderer { get; }
    }
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    public class ButtonRenderer : global::Android.Widget.Button
    {
        public ButtonRenderer(Context context) : base(context) { }

        private Button element;

        protected Button Element => element;

        protected global::Android.Widget.Button Control => this;

        public void SetElement(Button element) => OnElementChanged(Elements.Swap(ref this.element, element, OnElementPropertyChanged));

        /// <summary>
        /// This base does nothing, so the button's text and colors are never applied to the native
        /// button, unlike the Xamarin.Forms fast renderer.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<Button> e) { }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class LabelRenderer : FormsTextView
    {
        public LabelRenderer(Context context) : base(context) { }

        private Label element;

        protected Label Element => element;

        protected global::Android.Widget.TextView Control => this;

        public void SetElement(Label element)
        {
            // Text is copied once and no change handler is attached, so later changes to the label
            // don't reach the view, whereas the Xamarin.Forms renderer follows them.
            Text = element?.Text;
            OnElementChanged(Elements.Swap(ref this.element, element, null));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Label> e) { }
    }
}
