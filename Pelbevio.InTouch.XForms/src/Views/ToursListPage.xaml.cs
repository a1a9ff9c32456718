/*
 * Lists tours, and when one is selected it passes that tour to the view model's show command, then
 * clears the selection so the same tour can be picked again.
 */
using System.Linq;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Views.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToursListPage : ContentPage
	{
		public ToursListPage()
		{
			this.InitializeComponent();
			PageService.Inject(this, updateOnAppearing: UpdateOnAppearing);
		}

		private void UpdateOnAppearing()
		{
			this.ToursList.SelectedItem = null;
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.ToursList != null && sender == this.ToursList)
			{
				// Clearing SelectedItem below raises this handler again with an empty selection,
				// so tour is null and nothing runs twice.
				var tour = e.CurrentSelection?.Any() == true ? e.CurrentSelection[0] : null;
				if (tour is not null)
				{
					(this.BindingContext as IToursListViewModel)?.ShowTourPageCommand?.Execute(tour);
					this.ToursList.SelectedItem = null;
				}
			}
		}
	}
}
