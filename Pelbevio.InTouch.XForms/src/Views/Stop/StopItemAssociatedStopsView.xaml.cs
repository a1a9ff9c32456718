/*
 * Code-behind for a StackLayout whose content is declared in compiled XAML and built when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Stop
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopItemAssociatedStopsView : StackLayout
    {
        public StopItemAssociatedStopsView()
        {
            // Builds the XAML-declared child elements; they cannot be accessed before this call.
            InitializeComponent();
        }
    }
}
