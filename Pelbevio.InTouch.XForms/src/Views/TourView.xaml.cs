/*
 * Wires up the tour's stop list so that stops use a draggable or tap-only template and the list
 * ends with a footer. Selecting a stop clears the selection and asks the tour details view model
 * to navigate to that stop on the main thread.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Views.Selectors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourView : ContentView
    {
        public TourView()
        {
            // The constructor sets templates on TourPageStopList, which is only available after
            // the XAML has loaded.
            this.InitializeComponent();
            // Stops can be dragged (edit mode on Android) or only tapped; the footer ends the tour.
            this.TourPageStopList.ItemTemplate = new DraggableDataTemplateSelector
            {
                DraggableTemplate = this.CreateStopListElementTemplate(),
                NonDraggableTemplate = new DataTemplate(new StopCellTemplate(this).LoadDataTemplate),
            };
            this.TourPageStopList.FooterTemplate = this.tourEndFooterTemplate;
        }

        private void StopSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var model = BindingContext;

            var viewModel = model as ITourDetailsViewModel;
            if (viewModel is null)
            {
                return;
            }

            // Clearing the selection lets the same stop be picked again; a resulting null
            // selection fails the pattern check below.
            TourPageStopList.SelectedItem = null;

            // Navigation is queued onto the main thread.
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                if (e.SelectedItem is IStopListElementViewModel stopListElementViewModel)
                {
                    viewModel.NavigateToStop(stopListElementViewModel);
                }
            }, false);
        }
    }
}
