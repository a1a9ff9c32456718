using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    /// <summary>
    /// The status choice for the stations selected in the station list: a button per status the user rights
    /// show, and the problem and reset buttons where enabled. A tap raises DirectStationStatus.
    /// </summary>
    public class StationStatusFragment : Fragment, IStationStatusInteraction
    {
        private readonly Dictionary<int, StationStatus> buttonStatus = new Dictionary<int, StationStatus>
        {
            { Resource.Id.StationDetail_Arrival, StationStatus.Arrival },
            { Resource.Id.StationDetail_WorkStarted, StationStatus.BeginLoadingUnloading },
            { Resource.Id.StationDetail_WorkEnded, StationStatus.EndLoadingUnloading },
            { Resource.Id.StationDetail_Departure, StationStatus.Departure },
            // A problem is chosen from the problem messages (NotServed); a reset sets the station back to planned.
            { Resource.Id.StationDetail_Problem, StationStatus.NotServed },
            { Resource.Id.StationDetail_Reset, StationStatus.Planned },
        };

        /// <summary>
        /// The user chose a status for the selected stations.
        /// </summary>
        public event EventHandler<StationStatusEventArgs> DirectStationStatus;

        public UserRights UserRightArrival { get; set; }

        public UserRights UserRightBeginLoadingUnloading { get; set; }

        public UserRights UserRightEndLoadingUnloading { get; set; }

        public UserRights UserRightDeparture { get; set; }

        public bool ReportProblemsEnabled { get; set; }

        public bool StationResetEnabled { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var landscape = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
            var view = inflater.Inflate(landscape ? Resource.Layout.StationStatusFragmentLand : Resource.Layout.StationStatusFragmentPort, null);

            SetButton(view, Resource.Id.StationDetail_Arrival, UserRightArrival);
            SetButton(view, Resource.Id.StationDetail_WorkStarted, UserRightBeginLoadingUnloading);
            SetButton(view, Resource.Id.StationDetail_WorkEnded, UserRightEndLoadingUnloading);
            SetButton(view, Resource.Id.StationDetail_Departure, UserRightDeparture);
            SetButton(view, Resource.Id.StationDetail_Problem, ReportProblemsEnabled ? UserRights.AllowClick : UserRights.NotAvailableHide);
            SetButton(view, Resource.Id.StationDetail_Reset, StationResetEnabled ? UserRights.AllowClick : UserRights.NotAvailableHide);
            return view;
        }

        /// <summary>
        /// Hidden rights take the button away, read-only rights show it disabled.
        /// </summary>
        private void SetButton(View view, int id, UserRights right)
        {
            var button = view.FindViewById(id);
            button.Visibility = right == UserRights.Hidden ? ViewStates.Gone : ViewStates.Visible;
            button.Enabled = right != UserRights.ReadOnly;
            button.Click += (s, e) => ButtonClicked(id);
        }

        private void ButtonClicked(int id)
        {
            DirectStationStatus?.Invoke(this, new StationStatusEventArgs(null, buttonStatus[id], null));
        }
    }
}
