/*
 * Grid-based view whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Stop
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopItemSSCCView : Grid
    {
        public StopItemSSCCView ()
        {
            // Builds the children declared in the XAML.
            InitializeComponent ();
        }
    }
}
