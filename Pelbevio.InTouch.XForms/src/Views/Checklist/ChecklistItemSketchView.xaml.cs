/*
 * A stack layout that fills its stamp list from a code-built item template and passes its sketch
 * pad control to a sketch view model bound to it.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemSketchView : StackLayout
    {
        public ChecklistItemSketchView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, which creates Stamps from the XAML.
            BindableLayout.SetItemTemplate(this.Stamps, this.CreateStampTemplate());
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the view model untouched.
            if (this.BindingContext is IChecklistItemSketchViewModel viewModel)
            {
                viewModel.SketchPad = this.SketchPad;
            }
        }
    }
}
