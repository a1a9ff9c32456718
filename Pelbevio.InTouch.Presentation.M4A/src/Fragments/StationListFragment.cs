/*
 * A list fragment that shows a tour's stations, with header and footer rows for the tour's
 * actions, and passes the user's choices on to the presenter as events. The presenter calls Update
 * with the tour and sets the four allowed flags. Both may arrive before OnCreateView, so the tour
 * and the flags are stored, and OnCreateView applies them once the views exist. Each button raises
 * its event with the stored tour. Checking rows opens the status choice, and SetStationsStatus
 * passes the chosen status back with the first checked station. The menu's edit requests switch
 * dragging on, then either send the dragged order or restore the order saved when editing began.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Pelbevio.Mobile.Forms.M4A;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    /// <summary>
    /// The stations of a tour: the tour's actions in the list header (accept, decline, start, reset) and footer
    /// (end), a station's details on a tap, a status for the stations checked in the list, and in the menu's
    /// edit mode the stations' order by dragging.
    /// </summary>
    public class StationListFragment : Fragment, IStationInteraction
    {
        /// <summary>
        /// Null until OnCreateView. Update uses this to tell whether the views exist yet.
        /// </summary>
        private DraggableListView listView;
        private StationsListAdapter adapter;
        private TextView headerLabel;
        private View acceptButton;
        private View rejectButton;
        private View startTourButton;
        private View resetButton;
        private View endTourButton;

        /// <summary>
        /// The last tour given to Update. It is kept so OnCreateView can show it later, and every
        /// tour button sends it at click time, so a click before any Update sends null.
        /// </summary>
        private IPresentationTour tour;
        /// <summary>
        /// The allowed flags are kept apart from the buttons so that values set before the views
        /// exist still apply when UpdateButtons first runs.
        /// </summary>
        private bool tourAcceptAllowed;
        private bool tourResetAllowed;
        private bool tourEndAllowed;
        private bool tourStartAllowed;

        private IMenuInteraction menuInteraction;
        /// <summary>
        /// While true, Update leaves the list's items alone and tapping a row does not open
        /// details.
        /// </summary>
        private bool editMode;
        /// <summary>
        /// The adapter's item list as it was when editing began. Cancelling an edit restores it.
        /// </summary>
        private IList<IPresentationStation> orderBeforeEdit;

        public event EventHandler<TourEventArgs> AcceptTour;

        public event EventHandler<TourEventArgs> DeclineTour;

        /// <summary>
        /// This list always asks before declining, so it never raises this event.
        /// </summary>
        public event EventHandler<TourEventArgs> DeclineTourNoDialog
        {
            add { }
            remove { }
        }

        public event EventHandler<TourEventArgs> StartTour;

        public event EventHandler<TourEventArgs> ResetTour;

        public event EventHandler<TourEventArgs> EndTour;

        public event EventHandler<StationEventArgs> ShowDetails;

        public event EventHandler<StationStatusEventArgs> DirectStationStatus;

        public event EventHandler<StationStatusDialogEventArgs> ShowStatusSelectionDialog;

        public event EventHandler<TourEventArgs> RequestPossibleTourActions;

        public event EventHandler<ReorderStationsEventArgs> ReorderStations;

        /// <summary>
        /// Gets the stations checked in the list.
        /// </summary>
        public IList<IPresentationStation> SelectedStations
        {
            // The list's checked positions are mapped to stations by the adapter. Before the view
            // exists the result is an empty list, not null.
            get { return adapter == null ? new List<IPresentationStation>() : adapter.GetSelectedStations(listView.CheckedItemPositions).ToList(); }
        }

        public bool TourAcceptAllowed
        {
            get { return tourAcceptAllowed; }
            // Each setter stores the flag and then redraws the buttons. UpdateButtons returns
            // early while the views are missing.
            set { tourAcceptAllowed = value; UpdateButtons(); }
        }

        public bool TourResetAllowed
        {
            get { return tourResetAllowed; }
            set { tourResetAllowed = value; UpdateButtons(); }
        }

        public bool TourEndAllowed
        {
            get { return tourEndAllowed; }
            set { tourEndAllowed = value; UpdateButtons(); }
        }

        public bool TourStartAllowed
        {
            get { return tourStartAllowed; }
            set { tourStartAllowed = value; UpdateButtons(); }
        }

        /// <summary>
        /// Gets whether the details are shown beside the list: in landscape, as StationsActivity lays them out.
        /// </summary>
        public bool IsMasterDetailsMode
        {
            // The application's configuration is read on every access, so the value follows the
            // current orientation.
            get { return Application.Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The header and footer are added as rows of the list, so they scroll with the
            // stations and take up list positions.
            var view = inflater.Inflate(Resource.Layout.StationListFragment, null);
            var header = inflater.Inflate(Resource.Layout.StationListHeader, null);
            var footer = inflater.Inflate(Resource.Layout.StationListFooter, null);

            listView = view.FindViewById<DraggableListView>(Resource.Id.StationList_ListView);
            listView.AddHeaderView(header);
            listView.AddFooterView(footer);
            // Multiple choice lets the check buttons keep several rows checked at once.
            listView.ChoiceMode = ChoiceMode.Multiple;

            headerLabel = header.FindViewById<TextView>(Resource.Id.StationList_ListHeader);
            acceptButton = header.FindViewById(Resource.Id.StationList_AcceptButton);
            rejectButton = header.FindViewById(Resource.Id.StationList_RejectButton);
            startTourButton = header.FindViewById(Resource.Id.StationList_StartTourButton);
            resetButton = header.FindViewById(Resource.Id.StationList_ResetButton);
            endTourButton = footer.FindViewById(Resource.Id.StationList_EndTourButton);
            // Each lambda reads the tour field when the button is clicked, not when the handler is
            // attached.
            acceptButton.Click += (s, e) => AcceptTour?.Invoke(this, new TourEventArgs(tour));
            rejectButton.Click += (s, e) => DeclineTour?.Invoke(this, new TourEventArgs(tour));
            startTourButton.Click += (s, e) => StartTour?.Invoke(this, new TourEventArgs(tour));
            resetButton.Click += (s, e) => ResetTour?.Invoke(this, new TourEventArgs(tour));
            endTourButton.Click += (s, e) => EndTour?.Invoke(this, new TourEventArgs(tour));

            // In landscape, details appear beside the list, so the rows get no details button
            // there.
            adapter = new StationsListAdapter
            {
                Context = Activity,
                ShowCheckButton = true,
                ShowDetailsButton = !IsMasterDetailsMode,
            };
            adapter.CheckButtonClick += AdapterCheckButtonClick;
            listView.DraggableListAdapter = adapter;
            listView.ItemClick += ListViewItemClick;

            // The host activity must be an M4APresenterActivity. If it offers no menu interaction,
            // edit mode cannot start and AllowEdit is never set.
            menuInteraction = ((M4APresenterActivity)Activity).GetSubInteraction<IMenuInteraction>();
            if (menuInteraction != null)
            {
                menuInteraction.EditRequest += MenuEditRequest;
                menuInteraction.EditAcceptRequest += MenuEditAcceptRequest;
                menuInteraction.EditCancelRequest += MenuEditCancelRequest;
            }

            // The presenter may have called Update before the view existed, so the stored tour is
            // shown now.
            if (tour != null)
            {
                Update(tour, null);
            }

            // Applies allowed flags that were set before the buttons existed.
            UpdateButtons();
            return view;
        }

        public override void OnDestroy()
        {
            // Unsubscribing means a menu interaction that outlives this fragment no longer calls
            // into it.
            if (menuInteraction != null)
            {
                menuInteraction.EditRequest -= MenuEditRequest;
                menuInteraction.EditAcceptRequest -= MenuEditAcceptRequest;
                menuInteraction.EditCancelRequest -= MenuEditCancelRequest;
                menuInteraction = null;
            }

            base.OnDestroy();
        }

        public void Show()
        {
        }

        /// <summary>
        /// Shows the tour's stations in their order; while the order is being edited the list keeps the order
        /// the user made.
        /// </summary>
        public void Update(IPresentationTour tour, IPresentationStation station)
        {
            // The tour is stored before the view check so that OnCreateView can show it later.
            // Past that check, the tour must not be null.
            this.tour = tour;
            if (listView == null)
            {
                return;
            }

            headerLabel.Text = tour.Description;
            if (!editMode)
            {
                // During an edit the dragged order stays on screen. The tour's own order comes
                // back with the next Update after the edit ends.
                adapter.ItemsList = tour.OrderedStations;
            }

            // The order can be edited while the tour is not over.
            bool allowEdit = tour.Status != TourStatus.Finished && tour.Status != TourStatus.Declined;
            // AllowEdit is only written when the value actually changes.
            if (menuInteraction != null && menuInteraction.AllowEdit != allowEdit)
            {
                menuInteraction.AllowEdit = allowEdit;
            }
        }

        public void SetStationItemActive(IPresentationStation station, bool active)
        {
            // Before the view exists there is no adapter, and the call does nothing.
            adapter?.SetActive(station, active);
        }

        /// <summary>
        /// The status chosen for the checked stations: raised, then the check marks and the status choice go.
        /// </summary>
        public void SetStationsStatus(StationStatus stationStatus)
        {
            // Only the first checked station is passed on. With nothing checked, the station is
            // null.
            DirectStationStatus?.Invoke(this, new StationStatusEventArgs(SelectedStations.FirstOrDefault(), stationStatus, null));
            // The checks are cleared before the views redraw, so rows appear unchecked. The dialog
            // event with false then closes the status choice.
            listView.ClearChoices();
            listView.InvalidateViews();
            ShowStatusSelectionDialog?.Invoke(this, new StationStatusDialogEventArgs(false, false));
        }

        private void UpdateButtons()
        {
            if (acceptButton == null)
            {
                return;
            }

            acceptButton.Visibility = tourAcceptAllowed ? ViewStates.Visible : ViewStates.Gone;
            // Accept and decline share one flag, so they appear and disappear together.
            rejectButton.Visibility = tourAcceptAllowed ? ViewStates.Visible : ViewStates.Gone;
            startTourButton.Visibility = tourStartAllowed ? ViewStates.Visible : ViewStates.Gone;
            resetButton.Visibility = tourResetAllowed ? ViewStates.Visible : ViewStates.Gone;
            endTourButton.Visibility = tourEndAllowed ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ListViewItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // List positions count the header row first.
            var station = editMode ? null : adapter[e.Position - listView.HeaderViewsCount];
            if (station != null)
            {
                ShowDetails?.Invoke(this, new StationEventArgs(station));
            }
        }

        private void AdapterCheckButtonClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The check button toggles the row's check in the list, which shows it on the row.
            listView.SetItemChecked(e.Position, !listView.CheckedItemPositions.Get(e.Position));
            // Both arguments carry the same value. Unchecking the last checked row gives false
            // twice, as SetStationsStatus sends after clearing.
            bool any = SelectedStations.Any();
            ShowStatusSelectionDialog?.Invoke(this, new StationStatusDialogEventArgs(any, any));
        }

        private void MenuEditRequest(object sender, EventArgs e)
        {
            editMode = true;
            // The current order is saved before dragging can change it.
            orderBeforeEdit = adapter.ItemsList;
            listView.DraggingEnabled = true;
            adapter.ShowDraggingButton = true;
            listView.InvalidateViews();
        }

        private void MenuEditAcceptRequest(object sender, EventArgs e)
        {
            EndEdit();
            // Editing ends first, then the event carries the order as dragged in the adapter.
            ReorderStations?.Invoke(this, new ReorderStationsEventArgs(adapter.ItemsList));
        }

        private void MenuEditCancelRequest(object sender, EventArgs e)
        {
            EndEdit();
            // The saved order is restored after EndEdit, so the rows redraw without drag handles.
            adapter.ItemsList = orderBeforeEdit;

            // The new items lost their active flags, which the presenter sets again.
            RequestPossibleTourActions?.Invoke(this, new TourEventArgs(tour));
        }

        private void EndEdit()
        {
            // Accept and cancel both use this to leave edit mode and redraw the rows.
            editMode = false;
            listView.DraggingEnabled = false;
            adapter.ShowDraggingButton = false;
            listView.InvalidateViews();
        }
    }
}
