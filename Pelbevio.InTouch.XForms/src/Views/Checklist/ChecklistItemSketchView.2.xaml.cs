using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    /// <summary>
    /// View for showing checklist item with sketch view type in checklist.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemSketchView : StackLayout
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistItemSketchView"/> class.
        /// </summary>
        public ChecklistItemSketchView()
        {
            // Builds the child elements declared in the XAML. Named elements stay null until this
            // runs, so it must come first.
            InitializeComponent();
        }
    }
}
