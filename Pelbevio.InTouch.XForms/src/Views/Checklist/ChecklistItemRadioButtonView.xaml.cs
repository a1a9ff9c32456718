/*
 * Code-behind for a StackLayout whose contents are defined in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemRadioButtonView : StackLayout
    {
        public ChecklistItemRadioButtonView()
        {
            // Builds the child elements from the XAML, so they only exist after this call.
            InitializeComponent();
        }
    }
}
