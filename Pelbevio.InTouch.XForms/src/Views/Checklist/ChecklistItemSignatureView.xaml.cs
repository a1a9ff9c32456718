/*
 * Hands this layout's SketchPad to any signature view model set as its binding context, so that
 * view model can work with the drawing surface.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemSignatureView : StackLayout
    {
		public ChecklistItemSignatureView()
		{
			InitializeComponent();
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Other contexts, including null, are skipped, and an earlier view model keeps the pad
            // it was given.
            if (BindingContext is IChecklistItemSignatureViewModel viewModel)
            {
                viewModel.SketchPad = SketchPad;
            }
        }
    }
}
