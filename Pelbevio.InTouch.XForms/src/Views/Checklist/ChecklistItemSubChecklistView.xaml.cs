using Pelbevio.InTouch.XForms.Contracts.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemSubChecklistView : StackLayout
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistItemSubChecklistView"/> class.
        /// </summary>
        public ChecklistItemSubChecklistView()
        {
            // Loads the compiled XAML, whose bindings expect an
            // IChecklistItemSubChecklistViewModel BindingContext; this constructor sets none.
            InitializeComponent();
        }

        #endregion
    }
}
