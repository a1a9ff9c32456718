/*
 * Code-behind for a signature page: it gives a signature view model the page's SketchPad control
 * and sends the hardware back button to that view model's CloseCommand instead of letting the page
 * pop itself.
 */
using System.Windows.Input;
using Pelbevio.InTouch.XForms.Views.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// Represents the Signature page to add signatures to forms.
    /// </summary>
    public partial class SignaturePage : ContentPage
    {
        /// <summary>
		///     Constructor.
		/// </summary>
		public SignaturePage()
        {
            InitializeComponent();
            // Registers UpdateOnBindingContextChanged as the callback that hands SketchPad to the
            // view model.
            PageService.Inject(this, updateOnBindingContextChanged: UpdateOnBindingContextChanged);
		}
        /// <summary>
		/// Implements the <see cref="Page.OnBackButtonPressed()"/> override.
		/// </summary>
		protected override bool OnBackButtonPressed()
        {
            if (BindingContext is ISignatureViewModel signatureViewModel)
            {
                ((ICommand)signatureViewModel.CloseCommand).Execute(null);
            }

            // True marks the back press as handled, so the page is not popped, even when no
            // signature view model is bound.
            return true;
        }
        private void UpdateOnBindingContextChanged(object bindingContext)
        {
            if (bindingContext is ISignatureViewModel signatureViewModel)
            {
                // A binding context of any other type leaves SketchPad unassigned.
                signatureViewModel.SketchPad = SketchPad;
            }
        }
    }
}
