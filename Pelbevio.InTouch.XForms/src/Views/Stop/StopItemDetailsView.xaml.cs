/*
 * Code-behind for a StackLayout view whose content comes from build-time compiled XAML.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Stop
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopItemDetailsView : StackLayout
    {
        public StopItemDetailsView()
        {
            // Builds the XAML-declared children; skipping it leaves the layout empty.
            InitializeComponent();
        }
    }
}
