/*
 * Code-behind for a compiled-XAML page whose constructor builds its layout and requests a back
 * button.
 */
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.ViewModels;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        public WebPage()
        {
            InitializeComponent();
            // Attached property read by a hosting NavigationPage to decide whether to show its
            // back button.
            NavigationPage.SetHasBackButton(this, true);
        }
    }
}
