/*
 * Content page built from compiled XAML that intercepts the hardware back button and hands closing
 * to its bound view model's CloseCommand.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddItemPage : ContentPage
    {
        public AddItemPage()
        {
            this.InitializeComponent();
            PageService.Inject(this, null, null, null, null, null, null, null, null, null, null, null, null);
        }

        protected override bool OnBackButtonPressed()
        {
            if (!(this.BindingContext is IAddItemViewModel context))
            {
                // Returning true here still cancels the default back navigation, so without an
                // IAddItemViewModel binding context the back button does nothing.
                return true;
            }

            context.CloseCommand.Execute(null);

            return true;
        }
    }
}
