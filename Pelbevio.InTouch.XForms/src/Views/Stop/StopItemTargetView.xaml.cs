/*
 * Code-behind for a StackLayout whose children are declared in XAML, compiled ahead of time.
 */
using Pelbevio.InTouch.XForms.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Stop
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopItemTargetView : StackLayout
    {
        public StopItemTargetView()
        {
            // Builds the XAML-declared children; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
