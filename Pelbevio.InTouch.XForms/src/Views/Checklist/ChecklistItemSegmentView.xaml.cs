using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    /// <summary>
    /// View for displaying a single <see cref="Contracts.Interfaces.IChecklistItemViewModel" />.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemSegmentView : StackLayout
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistItemSegmentView" /> class.
        /// </summary>
        public ChecklistItemSegmentView()
        {
            // Builds the XAML; the view hides when IsRelevant is false, and the label hides when
            // Designation is empty.
            this.InitializeComponent();
        }
    }
}
