/*
 * Turns one tour into the display values of a single tour list row. Assigning Tour, directly or
 * through UpdateAsync, stores the tour and recomputes every exposed property in one pass. Stations
 * are put in the stored order when that order is still valid for the tour. Colors, caption, route
 * ends, planned times and status text are then derived from the tour. The private helpers read the
 * tour field, so it must be assigned before they run. All display properties have private setters
 * and change only along this path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// The data context-holding model for the tour list elements.
    /// </summary>
    public class ToursListElementViewModel : ViewModelBase, IToursListElementViewModel
    {
        #region Members

        /// <summary>
        /// Backing field for Tour; the color and caption helpers read it, so it must hold the new
        /// tour before they are called.
        /// </summary>
        private ITour tour;

        private string mainTourDetails;

        private string tourStartStation;

        private Xamarin.Forms.Color statusIndicatorColor;

        private Xamarin.Forms.Color badgeColor;

        private string tourEndStation;

        private string description;

        /// <summary>
        /// Nullable in type, but the Tour setter always fills it, falling back to
        /// DateTime.MinValue.
        /// </summary>
        private System.DateTime? tourStartDate;

        private System.DateTime? tourEndDate;

        private bool showTourTimes;

        /// <summary>
        /// Set to an empty sequence rather than null when the tour carries no extra info.
        /// </summary>
        private IEnumerable<string> tourLines;

        private string tourStatusText;
        #endregion

        #region Properties

        /// <summary>
        /// Start station for the tour.
        /// </summary>
        public string TourStartStation
        {
            get => tourStartStation;
            private set => SetValue(ref tourStartStation, value);
        }

        /// <summary>
        /// End station for the tour.
        /// </summary>
        public string TourEndStation
        {
            get => tourEndStation;
            private set => SetValue(ref tourEndStation, value);
        }

        /// <summary>
        /// Optional description for the tour.
        /// </summary>
        public string Description
        {
            get => description;
            private set => SetValue(ref description, value);
        }

        /// <summary>
        /// Start day and time for the tour.
        /// </summary>
        public System.DateTime? TourStartDate
        {
            get => tourStartDate;
            private set => SetValue(ref tourStartDate, value);
        }

        /// <summary>
        /// End day and time for the tour.
        /// </summary>
        public System.DateTime? TourEndDate
        {
            get => tourEndDate;
            private set => SetValue(ref tourEndDate, value);
        }

        /// <summary>
        /// Color of the vehicle tour status indicator.
        /// </summary>
        public Xamarin.Forms.Color StatusIndicatorColor
        {
            get => statusIndicatorColor;
            private set => SetValue(ref statusIndicatorColor, value);
        }

        /// <summary>
        /// Color of the tour change badge.
        /// </summary>
        public Xamarin.Forms.Color BadgeColor
        {
            get => badgeColor;
            private set => SetValue(ref badgeColor, value);
        }

        /// <summary>
        /// Formatted string of tour details.
        /// </summary>
        public string MainTourDetails
        {
            get => mainTourDetails;
            private set => SetValue(ref mainTourDetails, value);
        }

        /// <summary>
        /// Visibility of tour times end/start.
        /// </summary>
        public bool ShowTourTimes
        {
            get => showTourTimes;
            private set => SetValue(ref showTourTimes, value);
        }

        /// <summary>
        /// Tour lines, sent from the back-end.
        /// </summary>
        public IEnumerable<string> TourLines
        {
            get => tourLines;
            private set => SetValue(ref tourLines, value);
        }

        /// <summary>
        /// A string indicating the tour status, to be shown when <see cref="StatusIndicatorColor"/> doesn't suffice.
        /// </summary>
        public string TourStatusText
        {
            get => tourStatusText;
            private set => SetValue(ref tourStatusText, value);
        }

        /// <summary>
        /// Every display property keeps its default value until a tour is assigned.
        /// </summary>
        public ToursListElementViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
        }

        /// <summary>
        /// Updates the details of a single list element.
        /// </summary>
        public ITour Tour
        {
            get => tour;
            set
            {
                // A null tour is ignored, so the row keeps showing the previous tour's values.
                if (value == null)
                {
                    return;
                }

                // Assigned first because GetStatusIndicatorColor, GetBadgeColor and GetTourDetails
                // read the field rather than taking the tour as an argument.
                SetValue(ref tour, value);

                var storage = ViewModelContext.TourDataRepository.GetTourStorage(value.Id);

                IEnumerable<IStation> stations = value.Stations;
                // The stored station order is applied only while the storage reports it still
                // valid for this tour; otherwise the stations keep the order they arrived in with
                // the tour.
                if (storage.IsStoredTourOrderStillValid(value))
                {
                    stations = stations.OrderBy(storage.GetStationOrder);
                }

                // Materialized once so the first and last lookups below don't run the ordering
                // again.
                var orderedStations = stations.ToList();
                // A missing vehicle or configuration counts as hidden times.
                ShowTourTimes = tour.Vehicle?.Configuration?.ShowTourTimes ?? false;

                TourLines = tour.ExtraInfo?.TourLines ?? Enumerable.Empty<string>();
                StatusIndicatorColor = GetStatusIndicatorColor();
                BadgeColor = GetBadgeColor();
                MainTourDetails = GetTourDetails();
                Description = value.Description;
                // The first and last stations give the route ends; with no stations both become
                // empty strings.
                TourStartStation = orderedStations.FirstOrDefault()?.City ?? string.Empty;
                TourEndStation = orderedStations.LastOrDefault()?.City ?? string.Empty;

                // Prefers the local planned time, then PlannedFrom converted to local time, then
                // DateTime.MinValue; a tour with only PlannedFrom set gets that value in local
                // time.
                TourStartDate = value.LocalPlannedFrom ?? value.PlannedFrom?.ToLocalTime() ?? System.DateTime.MinValue;
                TourEndDate = value.LocalPlannedTo ?? value.PlannedTo?.ToLocalTime() ?? System.DateTime.MinValue;

                // Active status wins over the changed flag, so an active tour that is also changed
                // shows only the active text.
                if (tour.Status == TourStatus.TS_ACTIVE)
                {
                    TourStatusText = AppResources.Properties.Strings.TourListItem_Active;
                }
                else if (tour.Changed)
                {
                    TourStatusText = AppResources.Properties.Strings.TourListItem_Changed;
                }
                else
                {
                    TourStatusText = string.Empty;
                }
            }
        }
        #endregion

        /// <inheritdoc />
        public override async Task UpdateAsync(object data)
        {
            // The base update runs first; only ITour data then replaces the tour, and any other
            // data leaves the row unchanged.
            await base.UpdateAsync(data);
            if (data is ITour tourData)
            {
                Tour = tourData;
            }
        }

        #region private methods

        /// <summary>
        /// Gets the color of the status indicator.
        /// </summary>
        /// <returns>A color, or transparent if the tour doesn't have such status.</returns>
        private Xamarin.Forms.Color GetStatusIndicatorColor()
        {
            // Active, new and assigned tours get a colored indicator looked up in the application
            // resources, with ForestGreen or DodgerBlue passed as the fallback argument; every
            // other status is transparent.
            switch (tour.Status)
            {
                case TourStatus.TS_ACTIVE:
                    return DictionaryUtility.ResolveValueFromDictionary(
                        Xamarin.Forms.Application.Current?.Resources,
                        "Color.Text.Tourlist.Indicator.Active",
                        Xamarin.Forms.Color.ForestGreen);

                case TourStatus.TS_NEW:
                case TourStatus.TS_ASSIGNED:
                    return DictionaryUtility.ResolveValueFromDictionary(
                        Xamarin.Forms.Application.Current?.Resources,
                        "Color.Text.Tourlist.Indicator.New",
                        Xamarin.Forms.Color.DodgerBlue);

                default:
                    return Xamarin.Forms.Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the badge fill color of the tour.
        /// </summary>
        private Xamarin.Forms.Color GetBadgeColor()
        {
            // Matches the indicator color for active, new and assigned tours; for any other status
            // the badge takes the new-tour color only when the tour is marked changed, and
            // otherwise stays transparent.
            switch (tour.Status)
            {
                case TourStatus.TS_ACTIVE:
                    return DictionaryUtility.ResolveValueFromDictionary(
                        Xamarin.Forms.Application.Current?.Resources,
                        "Color.Text.Tourlist.Indicator.Active",
                        Xamarin.Forms.Color.ForestGreen);

                case TourStatus.TS_NEW:
                case TourStatus.TS_ASSIGNED:
                    return DictionaryUtility.ResolveValueFromDictionary(
                        Xamarin.Forms.Application.Current?.Resources,
                        "Color.Text.Tourlist.Indicator.New",
                        Xamarin.Forms.Color.DodgerBlue);

                default:
                    return tour.Changed
                        ? DictionaryUtility.ResolveValueFromDictionary(
                            Xamarin.Forms.Application.Current?.Resources,
                            "Color.Text.Tourlist.Indicator.New",
                            Xamarin.Forms.Color.DodgerBlue)
                        : Xamarin.Forms.Color.Transparent;
            }
        }

        /// <summary>
        /// Gets the details string for the tour.
        /// </summary>
        private string GetTourDetails()
        {
            // Reads the property, which returns the same field the helpers use; this branch is
            // taken only before any tour has been set.
            if (Tour == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            // Without a caption, the text is the tour label, a space and the tour number, followed
            // by the trailer label and trailer only when the trailer is not blank. For example,
            // number 42 with trailer T1 gives "<tour label> 42 <trailer label> T1". A non-empty
            // caption replaces all of this.
            if (string.IsNullOrEmpty(Tour.ExtraInfo?.TourCaption))
            {
                builder.Append(AppResources.Properties.Strings.TourListItem_Tour);
                builder.Append(" ");
                builder.Append(tour.CarloTourNr);

                if (!string.IsNullOrWhiteSpace(tour.Trailer))
                {
                    builder.Append(" ");
                    builder.Append(AppResources.Properties.Strings.TourListItem_Tralier);
                    builder.Append(" ");
                    builder.Append(tour.Trailer);
                }
            }
            else
            {
                builder.Append(Tour.ExtraInfo?.TourCaption);
            }

            return builder.ToString();
        }

        #endregion

    }
}
