/*
 * Hosts a card gallery and passes this page's appearing and disappearing to its binding context,
 * but only if that context implements IScreenVisibilityAware; PageService.Inject receives both
 * callbacks.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views.Service;
using PanCardView.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryPage : ContentPage
    {
        public GalleryPage()
        {
            InitializeComponent();

            PageService.Inject(this, updateOnAppearing: UpdateOnAppearing, updateOnDisappearing: UpdateOnDisappearing);
        }

        private void UpdateOnAppearing()
        {
            // The gallery's auto-navigation animation is off while OnShow runs, so changes it
            // triggers are not animated; it is then set back on, whatever its earlier value.
            Gallery.IsAutoNavigatingAnimationEnabled = false;
            (BindingContext as IScreenVisibilityAware)?.OnShow();
            Gallery.IsAutoNavigatingAnimationEnabled = true;
        }

        private void UpdateOnDisappearing()
        {
            (BindingContext as IScreenVisibilityAware)?.OnHide();
        }
    }
}
