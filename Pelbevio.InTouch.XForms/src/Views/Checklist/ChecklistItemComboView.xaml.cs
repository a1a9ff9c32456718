using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    /// <summary>
    /// Represents an <see cref="Xamarin.Forms.StackLayout"/> showing a combo box for a <see cref="Pelbevio.InTouch.XForms.Contracts.Interfaces.IChecklistItemSelectionViewModel"/>.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemComboView : Xamarin.Forms.StackLayout
    {
        /// <summary>
        /// Initializes a new instance of the ChecklistItemComboView class.
        /// </summary>
        public ChecklistItemComboView()
        {
            // Builds the label and picker from the compiled XAML; their bindings expect an
            // IChecklistItemSelectionViewModel as the binding context.
            this.InitializeComponent();
        }
    }
}
