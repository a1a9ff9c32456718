/*
 * Code-behind for a StackLayout view whose children are declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemDocumentView : StackLayout
    {
        public ChecklistItemDocumentView()
        {
            // Builds the XAML-declared content; without this call the layout has no children.
            InitializeComponent();
        }
    }
}
