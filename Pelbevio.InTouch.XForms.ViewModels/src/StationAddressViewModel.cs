/*
 * Exposes one station's address, coordinates and planned start time as bindable, externally
 * read-only properties. UpdateAsync passes data to the private Station setter, which copies each
 * field of the IStation into its own property so that each raises its own change notification.
 * Data that is null or not an IStation leaves the previously shown station in place.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.XForms.Contracts.Interfaces;

    public class StationAddressViewModel : ViewModelBase, IStationAddressViewModel
    {
        private IStation station;

        private string country;

        private string zip;

        private string city;

        private string street;

        private decimal? latitude;

        private decimal? longitude;

        private DateTime localPlannedFrom;

        public StationAddressViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        public IStation Station
        {
            get => this.station;
            private set
            {
                if (value == null)
                {
                    return;
                }

                // The field copies below run whatever SetValue does with the station itself, so
                // setting the same station again re-copies every field.
                this.SetValue(ref this.station, value);
                this.Country = value.Country;
                this.Zip = value.Zip;
                this.City = value.City;
                this.Street = value.Street;
                this.Latitude = value.Latitude;
                this.Longitude = value.Longitude;
                // Prefers the stored local time; otherwise PlannedFrom is converted to local time,
                // and when both are null the result is default(DateTime) passed through
                // ToLocalTime rather than a missing value.
                this.LocalPlannedFrom = value.LocalPlannedFrom ?? value.PlannedFrom.GetValueOrDefault().ToLocalTime();
            }
        }

        public string Country
        {
            get => this.country;
            private set => this.SetValue(ref this.country, value);
        }

        public string Zip
        {
            get => this.zip;
            private set => this.SetValue(ref this.zip, value);
        }

        public string City
        {
            get => this.city;
            private set => this.SetValue(ref this.city, value);
        }

        public string Street
        {
            get => this.street;
            private set => this.SetValue(ref this.street, value);
        }

        public decimal? Latitude
        {
            get => this.latitude;
            private set => this.SetValue(ref this.latitude, value);
        }

        public decimal? Longitude
        {
            get => this.longitude;
            private set => this.SetValue(ref this.longitude, value);
        }

        public DateTime LocalPlannedFrom
        {
            get => this.localPlannedFrom;
            private set => this.SetValue(ref this.localPlannedFrom, value);
        }

        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Data that is not an IStation becomes null here, which the setter ignores.
            this.Station = data as IStation;
        }
    }
}
