/*
 * Page whose hardware back button runs the bound view model's abort command rather than navigating
 * away.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistPage : ContentPage
    {
        public ChecklistPage()
        {
            InitializeComponent();
            PageService.Inject(this);
        }

        protected override bool OnBackButtonPressed()
        {
            var vm = BindingContext as IChecklistViewModel;
            // If BindingContext is not an IChecklistViewModel, nothing runs.
            vm?.AbortCommand.Execute(null);

            // Returning true marks the press handled, so the platform does not pop the page
            // itself.
            return true;
        }
    }
}
