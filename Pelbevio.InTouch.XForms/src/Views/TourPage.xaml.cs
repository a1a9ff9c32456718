/*
 * Keeps a tour details view model's master-details mode in step with the device, rerunning the
 * same layout update when the page appears, when its binding context changes and when the device
 * orientation changes, through callbacks registered with the page service.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : ContentPage
    {
        public TourPage()
        {
            InitializeComponent();

            Service.PageService.Inject(this,
                updateOnAppearing: UpdateOnAppearing,
                updateOnBindingContextChanged: UpdateOnBindingContextChanged,
                updateOnDeviceOrientationChanged: UpdateOnDeviceOrientationChanged);
        }

        private void UpdateOnAppearing()
        {
            UpdateLayout();
        }

        private void UpdateOnBindingContextChanged(object bindingContext)
        {
            UpdateLayout();
        }

        private void UpdateOnDeviceOrientationChanged(object sender, Utils.Interfaces.OrientationChangedEventArgs e)
        {
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            var bindingContext = BindingContext;
            // Any other binding context, including null, leaves the mode untouched.
            if (bindingContext is ITourDetailsViewModel viewModel)
            {
                DeviceEx.InvokeOnMainThreadAsync(async () =>
                {
                    await Task.Delay(50);
                    // Tablets always get master-details mode, while phones get it only in
                    // landscape; a phone rotated to portrait sets it false.
                    viewModel.MasterDetailsMode = Device.Idiom == TargetIdiom.Tablet || Service.PageService.IsLandscape;
                }, false);
            }
        }
    }
}
