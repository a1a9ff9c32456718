/*
 * Sends the user back whenever this page appears or the device rotates while it is visible in
 * landscape. It also turns a finished swipe past the card view's threshold into a one-step change
 * of the bound carousel view model's Position. Both back-navigation triggers share
 * NavigateBackAsync, which acts only when the BindingContext is an IViewModelBase.
 */
using System;
using System.Threading.Tasks;
using PanCardView;
using PanCardView.EventArgs;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Views.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PageService = Pelbevio.InTouch.XForms.Views.Service.PageService;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopsPage : ContentPage
    {
        public StopsPage()
        {
            InitializeComponent();
            // The callbacks are registered with PageService, whose IsLandscape and IsPageVisible
            // state NavigateBackAsync later reads.
            PageService.Inject(this, updateOnAppearing: UpdateOnAppearing,
                        updateOnDeviceOrientationChanged: UpdateOnDeviceOrientationChanged);
        }

        private async void UpdateOnAppearing()
        {
            await NavigateBackAsync();
        }

        private async void UpdateOnDeviceOrientationChanged(object sender, Utils.Interfaces.OrientationChangedEventArgs e)
        {
            await NavigateBackAsync();
        }

        private async Task NavigateBackAsync()
        {
            // The visibility check stops a rotation from navigating back while another page is
            // showing.
            if (PageService.IsLandscape && PageService.IsPageVisible(this))
            {
                if (this.BindingContext is IViewModelBase viewModel)
                {
                    await viewModel.ViewModelContext.NavigationService.BackAsync();
                }
            }
        }

        private void OnUserInteracted(CardsView view, UserInteractedEventArgs args)
        {
            // Only an ended gesture counts. For example, with a threshold of 100, a Diff of -120
            // passes, while a Diff of -80 is ignored.
            if (args.Status == PanCardView.Enums.UserInteractionStatus.Ended && Math.Abs(args.Diff) >= view.SwipeThresholdDistance)
            {
                if (this.BindingContext is IStopCarouselViewModel stopCarouselViewModel)
                {
                    // A negative Diff moves Position forward by one, and any other passing Diff
                    // moves it back by one.
                    if (args.Diff < 0)
                    {
                        stopCarouselViewModel.Position += 1;
                    }
                    else
                    {
                        stopCarouselViewModel.Position -= 1;
                    }
                }
            }
        }
    }
}
