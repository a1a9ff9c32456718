/*
 * Routes the hardware back button and touches on the remove-all label to commands of the
 * IMasterLabelViewModel in the binding context.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterLabelPage : ContentPage
    {
        public MasterLabelPage()
        {
            this.InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (!(this.BindingContext is IMasterLabelViewModel viewModel))
            {
                // Returning true consumes the back press even without a view model, so the page
                // never pops itself; closing is left to CloseCommand.
                return true;
            }
            viewModel.CloseCommand.Execute(null);

            return true;
        }

        private void OnTouch(object sender, TouchActionEventArgs args)
        {
            // Remove-all runs when a touch on RemoveAllLabel ends, whether released or cancelled;
            // other touch types do nothing.
            if(sender == RemoveAllLabel && (args.Type == TouchActionType.Released || args.Type == TouchActionType.Cancelled) && this.BindingContext is IMasterLabelViewModel viewModel)
            {
                viewModel.RemoveAllCommand.Execute(null);
            }
        }
    }
}
