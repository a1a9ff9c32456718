/*
 * Shows a PDF in a web view with a sketch pad overlay and links both to an IPdfViewModel binding
 * context. When the binding context changes, the view model receives references to the page, web
 * view and sketch pad. Each web navigation clears the remembered URL, and the next completed one
 * with a new URL runs LoadPdfCommand. Turning editing off clears and disables the sketch pad, and
 * orientation changes clear an enabled pad and recompute its margin.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Views.Service;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfPage : ContentPage, IPdfPage
    {
        /// <summary>
        /// Holds the last URL for which LoadPdfCommand ran; cleared in OnNavigating and compared in
        /// OnNavigated.
        /// </summary>
        private volatile string loadedUrl;

        public PdfPage()
        {
            this.InitializeComponent();

            PageService.Inject(
                this,
                updateOnBindingContextChanged: this.UpdateOnBindingContextChanged,
                updateOnDeviceOrientationChanged: this.UpdateOnDeviceOrientationChanged);
        }

        public Task SetEditingEnabledAsync(bool enabled)
        {
            return DeviceEx.InvokeOnMainThreadAsync(async () =>
            {
                // Only when editing is switched off while drawing is on are the strokes discarded
                // and the pad disabled; switching on leaves the pad as it is.
                if (!enabled && this.SketchPad.IsEnabled)
                {
                    this.SketchPad.Clear();
                    this.ToggleSketchPadEnabled();
                }

                await this.PdfWebView.SetEditingEnabledAsync(enabled);
            }, false);
        }

        public void ToggleSketchPadEnabled()
        {
            this.SketchPad.IsEnabled = !this.SketchPad.IsEnabled;
            this.UpdateSketchPad();
        }

        protected override bool OnBackButtonPressed()
        {
            if (this.BindingContext is IPdfViewModel viewModel)
            {
                viewModel.CloseCommand.Execute(null);
            }

            // Returning true always suppresses default back navigation, so without a bound view
            // model the button does nothing.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var insets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            this.SafeAreaHeader.Padding = insets;
        }

        private void UpdateOnDeviceOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            this.UpdateSketchPad();
        }

        private void UpdateSketchPad()
        {
            if (this.SketchPad.IsEnabled)
            {
                this.SketchPad.Clear();
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    if (this.BindingContext is IPdfViewModel viewModel)
                    {
                        var insets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                        // A provisional margin of a fixed offset plus the top inset is applied
                        // first, then replaced by the view model's result once the await
                        // completes.
                        this.SketchPad.Margin = new Thickness(0, 88 + insets.Top, 0, 0);

                        this.SketchPad.Margin = await viewModel.RecalculateMarginsAsync();
                    }
                });

            }
        }

        private void UpdateOnBindingContextChanged(object bindingContext)
        {
            if (bindingContext is IPdfViewModel viewModel)
            {
                // The view model drives these controls directly through the references set here.
                viewModel.PdfPage = this;
                viewModel.PdfWebView = this.PdfWebView;
                viewModel.SketchPad = this.SketchPad;
            }
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            this.loadedUrl = null;
        }

        private void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // With the URL cleared by OnNavigating, a first Navigated for "a.pdf" loads it; a
            // second Navigated for the same URL without a Navigating in between is skipped.
            if (this.loadedUrl != e.Url)
            {
                this.loadedUrl = e.Url;

                if (this.BindingContext is IPdfViewModel viewModel)
                {
                    viewModel.LoadPdfCommand.Execute(null);
                }
            }
        }
    }
}
