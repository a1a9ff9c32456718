/*
 * Code-behind for a stack layout whose content is declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ChecklistItemHintTextView : StackLayout
    {
        public ChecklistItemHintTextView ()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent ();
        }
    }
}
