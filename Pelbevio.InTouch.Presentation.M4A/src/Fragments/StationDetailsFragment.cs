/*
 * Shows one station: a header with target count, address and planned date, a list of its positions
 * with optional per-position checklists, and a footer with detail lines, contact data, attachment
 * and weight status, documents and associated stations, plus buttons that report a status change.
 * Callers push data in through UpdateStation, UpdatePosition, SetNavigationList and the rights and
 * flag properties. Rendering happens in UpdateView only once the view exists, so data set before
 * OnCreateView is drawn when that method calls Update and again in OnResume. Most user actions are
 * not handled here but raised as events for the owner to act on. Checklist handlers are cached per
 * position number and dropped whenever a different station, or none, is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Pelbevio.InTouch.Presentation.M4A.ActionProviders;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Pelbevio.Mobile.Forms.UI;
using Color = Android.Graphics.Color;
using PaintFlags = Android.Graphics.PaintFlags;

using TextViewExtensions = Pelbevio.Mobile.Forms.UI.TextViewExtensions;

using static Android.Webkit.MimeTypeMap;
using Android.Support.V4.App;
using ZXing.QrCode;
using zxingcore = ZXing;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Common.Logger;
using System.Reflection;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
	/// <summary>
	/// Besides showing a station, it serves as the checklist callback target and as the media
	/// scanner client, though the date and time picker callbacks throw.
	/// </summary>
	public class StationDetailsFragment : Fragment, IStationDetailInteraction, ILocalStringProvider, MediaScannerConnection.IMediaScannerConnectionClient, MediaScannerConnection.IOnScanCompletedListener, IChecklistEventHelper
	{
        /// <summary>
        /// One logger for the whole class, named after the declaring type found through reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Bundle key for singleMode, so the flag survives the fragment being recreated through the
		/// parameterless constructor.
		/// </summary>
		private const string SingleMode = "Pelbevio.InTouch.Presentation.M4A.Fragments.StationDetailsFragment.SingleMode";

		private const string ImageType = "image/*";
		/// <summary>
		/// Checklist handlers keyed by position number, so a recycled list row finds the handler
		/// and storage of its position again; 10 is only the starting capacity.
		/// </summary>
		private readonly IDictionary<int, ChecklistHandler> checklistMap = new Dictionary<int, ChecklistHandler>(10);

		private MediaScannerConnection connection;
		private IPresentationStation station;
		private ListView positionsList;
		private LinearLayout buttonsPanel;

		private LinearLayout panelContact;
		private LinearLayout panelAssocStation;

		private LinearLayout assocStationList;
		private LinearLayout documentsList;

		private LinearLayout panelPosition;

		private LinearLayout panelOutgoing;
		private LinearLayout panelIncomming;
		private TextView labelTarget;
		private TextView labelAddress;
		private TextView labelDate;

		private LinearLayout panelInfoXml;
		private LinearLayout groupsXml;

		private LinearLayout contactXml;
		private TextView labelContactPerson;
		private TextView labelContactCompany;
		private TextView labelTourId;
		private TextView labelPositionsHeader;
		private TextView labelAssocLabel;

		private TextView labelPicture;
		private TextView labelPictureStatus;
		private View panelPicturesPanel;

		private TextView labelSignature;
		private TextView labelSignatureStatus;
		private View panelSignaturePanel;

		private TextView labelWeight;

		private IMenuItem prevMenu;
		private IMenuItem nextMenu;

		private bool prevMenuEnabled;
		private bool nextMenuEnabled;

		private bool landscape;

		/// <summary>
		/// Set once every picture has been handed to the scanner; OnScanCompleted acts only while
		/// it is true.
		/// </summary>
		private bool filesScanned;
		/// <summary>
		/// Maps each of the four status buttons to the status it reports; filled in OnCreateView
		/// and searched by value in StateButtonClicked.
		/// </summary>
		private Dictionary<StationStatus, IPermanentPress> buttonMap;
	    private ImageButton workStartButton;
	    private Button functionsButton;

        private bool singleMode;
	    /// <summary>
	    /// Activation request kept because no RequestStationActivation subscriber existed yet;
	    /// UpdateStation retries it.
	    /// </summary>
	    private IPresentationStation pendingRequestedStation;
        private IList<Mobile.Contracts.NavigationType> navigationTypes;
	    /// <summary>
	    /// Starts from the stored default and changes on every tap in the navigation dialog, so it
	    /// is also the preselection the next time the dialog opens.
	    /// </summary>
	    private Mobile.Contracts.NavigationType lastNavChoice = PreferenceManager.Instance.DefaultNavigation;
	    /// <summary>
	    /// The open navigation dialog, kept so a new one can dismiss it first and Cancel can
	    /// release it.
	    /// </summary>
	    private AlertDialog alertDialog;
	    private SoloAdapter<IPosition> positionAdapter;
	    private IChecklist positionChecklist;
	    /// <summary>
	    /// Builds the storage for one position's checklist; called once per position number, the
	    /// first time GetPosChecklistHelper meets that position.
	    /// </summary>
	    private Func<IPosition, IChecklist, IChecklistStorage> positionChecklistStorageProvider;

	    /// <summary>
        /// Parameterless constructor for screen orientation change
        /// </summary>
        public StationDetailsFragment()
        {
        }

		/// <summary>
		/// singleMode set here only affects button sizing in landscape; after recreation the value
		/// comes back from the saved bundle.
		/// </summary>
		public StationDetailsFragment(bool single)
		{
			singleMode = single;
		}

		public event EventHandler<FunctionsDialogEventArgs> FunctionsRequest;

		public event EventHandler<StationStatusEventArgs> DirectStationStatus;

		/// <summary>
		/// Subscribing throws NotSupportedException, while unsubscribing does nothing.
		/// </summary>
		public event EventHandler<StationEventArgs> ShowStatusSelectionDialog
		{
			add { throw new NotSupportedException(); }
			remove { }
		}

		public event EventHandler<StationEventArgs> RequestStationActivation;

		public event EventHandler RequestPrevStationActivation;

		public event EventHandler RequestNextStationActivation;

		public event EventHandler<NavigationSelectionArgs> RequestExternalNavigation;

		public event EventHandler<ValueEventArgs<long>> SignatureRequest;

		public event EventHandler<ValueEventArgs<long>> TakePictureRequest;

		public event EventHandler<ValueEventArgs<long>> OpenGalleryRequest;

		public bool WeightSetManually { get; set; }

		public bool FunctionsEnabled { get; set; }

		public UserRights StatusUserRightArrival { get; set; }

		public UserRights StatusUserRightBeginLoadingUnloading { get; set; }

		public UserRights StatusUserRightEndLoadingUnloading { get; set; }

		public UserRights StatusUserRightDeparture { get; set; }

        /// <summary>
        /// The flag is kept even while no menu exists, since the menu is built later (and only in
        /// portrait) and OnCreateOptionsMenu then applies it.
        /// </summary>
        public bool PrevPossible
        {
            get { return prevMenuEnabled; }
            set
            {
                prevMenuEnabled = value;
                prevMenu?.SetEnabled(value);
            }
        }

        public bool NextPossible
        {
            get { return nextMenuEnabled; }
            set
            {
                nextMenuEnabled = value;
                nextMenu?.SetEnabled(value);
            }
        }

		/// <summary>
		/// Saves singleMode for recreation and then calls SavePositionChecklist, which only acts
		/// when a position checklist was set.
		/// </summary>
		public override void OnSaveInstanceState(Bundle outState)
		{
            base.OnSaveInstanceState(outState);
            outState.PutBoolean(SingleMode, singleMode);
            SavePositionChecklist();
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Landscape decides both whether an options menu exists and the button size below.
			landscape = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
		    // A saved value wins over the one from the constructor; without a bundle the
		    // constructor's value stays.
		    if (savedInstanceState != null) singleMode = savedInstanceState.GetBoolean(SingleMode, singleMode);
            // Prev and next menu items exist only in portrait, so in landscape prevMenu and
            // nextMenu stay null.
            SetHasOptionsMenu(!landscape);
			var fragment = inflater.Inflate(Resource.Layout.StationDetailsFragment, null);
			var header = inflater.Inflate(Resource.Layout.StationDetailsHeader, null);
			var footer = inflater.Inflate(Resource.Layout.StationDetailsFooter, null);

			// Start: Dynamic Layout Area
			positionsList = fragment.FindViewById<ListView>(Resource.Id.StationDetail_PositionList);
			// Header and footer are added before the adapter is set, which older Android versions
			// require for ListView.
			positionsList.AddHeaderView(header);
			positionsList.AddFooterView(footer);

			// Dynamic LinearViews
			panelContact = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_ContactPanel);
			panelAssocStation = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_AssociatedStationPanel);
			panelPosition = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_PositionDetailsPanel);

			this.panelOutgoing = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_OutgoingPanel);
			this.panelIncomming = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_IncomingPanel);

			// Header info
			this.labelTarget = fragment.FindViewById<TextView>(Resource.Id.StationDetail_TargetLabel);
			this.labelAddress = fragment.FindViewById<TextView>(Resource.Id.StationDetail_Address);
			this.labelDate = fragment.FindViewById<TextView>(Resource.Id.StationDetail_Date);

			// Footer Info
			panelInfoXml = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_InfoXml);
			groupsXml = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_MainGroupPanel);
			this.labelContactPerson = fragment.FindViewById<TextView>(Resource.Id.StationDetail_ContactPerson);
			this.labelContactCompany = fragment.FindViewById<TextView>(Resource.Id.StationDetail_ContactCompany);
			this.contactXml = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_ContactXml);
			this.labelTourId = fragment.FindViewById<TextView>(Resource.Id.StationDetail_TourId);
			this.labelAssocLabel = fragment.FindViewById<TextView>(Resource.Id.StationDetail_AssociatedStationLabel);
			this.assocStationList = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_AssociatedStation);
			this.documentsList = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_DocumentsList);
			labelPositionsHeader = fragment.FindViewById<TextView>(Resource.Id.StationDetail_PositionsHeader);

			this.labelPicture = fragment.FindViewById<TextView>(Resource.Id.StationDetail_StationPictures);
			this.labelPictureStatus = fragment.FindViewById<TextView>(Resource.Id.StationDetail_StationPicturesStatus);
			this.panelPicturesPanel = fragment.FindViewById(Resource.Id.StationDetail_StationPicturesPanel);

			this.labelSignature = fragment.FindViewById<TextView>(Resource.Id.StationDetail_StationSignature);
			this.labelSignatureStatus = fragment.FindViewById<TextView>(Resource.Id.StationDetail_StationSignatureStatus);
			this.panelSignaturePanel = fragment.FindViewById(Resource.Id.StationDetail_StationSignaturePanel);

			this.labelWeight = fragment.FindViewById<TextView>(Resource.Id.StationDetail_Weight);

			// Position List
			positionsList.Adapter = positionAdapter = new SoloAdapter<IPosition>(UpdatePositionView, Activity, Resource.Layout.PositionItem);

			// Static Layout Area
			// Buttonstates
			buttonsPanel = fragment.FindViewById<LinearLayout>(Resource.Id.StationDetail_ButtonPanel);

			// Each value is cast with as, so a view that does not implement IPermanentPress would
			// be stored as null.
			buttonMap = new Dictionary<StationStatus, IPermanentPress>(6)
			{
				{ StationStatus.Arrived, fragment.FindViewById(Resource.Id.StationDetail_Arrival) as IPermanentPress },
				{ StationStatus.LoadingStarted, (workStartButton = fragment.FindViewById<ImageButton>(Resource.Id.StationDetail_WorkStarted)) as IPermanentPress },
				{ StationStatus.LoadingEnded, fragment.FindViewById(Resource.Id.StationDetail_WorkEnded) as IPermanentPress },
				{ StationStatus.Left, fragment.FindViewById(Resource.Id.StationDetail_Departure) as IPermanentPress },
			};

			// Pressed and default images for the fixed buttons; the work start image depends on
			// the station type and is set in UpdateStateButtons.
			var arrivalImage = new StateListDrawable();
			arrivalImage.AddState(new[] { Android.Resource.Attribute.StatePressed }, this.Resources.GetDrawable(Resource.Drawable.ankunft_dark));
			arrivalImage.AddState(new int[] { }, this.Resources.GetDrawable(Resource.Drawable.ankunft));
			fragment.FindViewById<ImageButton>(Resource.Id.StationDetail_Arrival).SetImageDrawable(arrivalImage);

			var departureImage = new StateListDrawable();
			departureImage.AddState(new[] { Android.Resource.Attribute.StatePressed }, this.Resources.GetDrawable(Resource.Drawable.Abfahrt_dark));
			departureImage.AddState(new int[] { }, this.Resources.GetDrawable(Resource.Drawable.Abfahrt));
			fragment.FindViewById<ImageButton>(Resource.Id.StationDetail_Departure).SetImageDrawable(departureImage);

			var endImage = new StateListDrawable();
			endImage.AddState(new[] { Android.Resource.Attribute.StatePressed }, this.Resources.GetDrawable(Resource.Drawable.ende_dark));
			endImage.AddState(new int[] { }, this.Resources.GetDrawable(Resource.Drawable.ende));
			fragment.FindViewById<ImageButton>(Resource.Id.StationDetail_WorkEnded).SetImageDrawable(endImage);

			// Square buttons get 50 in single mode when landscape and 100 otherwise.
			var buttonShape = singleMode && landscape ? 50 : 100;
			foreach (var button in buttonMap.Values)
			{
				var view = (View)button;
				var squareButton = view as SquareButton;
				if (squareButton != null) squareButton.Shape = buttonShape;
				// Touch rather than Click is used, so the status is reported as soon as the finger
				// goes down.
				view.Touch += StateButtonTouched;
			}

			this.labelAddress.PaintFlags |= PaintFlags.UnderlineText;
            this.labelAddress.Click += AddressClick;
			// The functions button is enabled from FunctionsEnabled and hidden for stations that
			// are neither loading nor unloading, both in UpdateView.
			this.functionsButton = fragment.FindViewById<Button>(Resource.Id.StationDetail_Functions);
			this.functionsButton.Click += FunctionsButtonOnClick;

			this.labelPicture.PaintFlags |= PaintFlags.UnderlineText;
			this.panelPicturesPanel.Click += LabelStationPictureOnClick;
			this.labelSignature.PaintFlags |= PaintFlags.UnderlineText;
			this.labelSignature.Click += LabelStationSignatureOnClick;
			this.labelWeight.PaintFlags |= PaintFlags.UnderlineText;
			this.labelWeight.Click += LabelWeightOnClick;

			// End: Footer(buttons, station details)
			Update();
			// Update has already run, so a station given before the view existed is drawn before
			// the view is returned.
			return fragment;
		}

		public override void OnResume()
		{
			base.OnResume();
			// Redraws from the current fields, which picks up changes to properties such as rights
			// or FunctionsEnabled made while paused.
			UpdateView();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.StationDetailsMenuPortrait, menu);
			nextMenu = menu.FindItem(Resource.Id.StationDetails_Next);
			prevMenu = menu.FindItem(Resource.Id.StationDetails_Prev);

            // Applies flags set through PrevPossible and NextPossible before the menu existed.
            nextMenu.SetEnabled(nextMenuEnabled);
            prevMenu.SetEnabled(prevMenuEnabled);
        }

		/// <summary>
		/// Prev and next only raise events; the owner picks the station and pushes it back through
		/// UpdateStation.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.StationDetails_Next)
			{
				RequestNextStationActivation?.Invoke(this, EventArgs.Empty);
				return true;
			}
			if (item.ItemId == Resource.Id.StationDetails_Prev)
			{
				RequestPrevStationActivation?.Invoke(this, EventArgs.Empty);
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		public void Show()
		{
		}

		/// <summary>
		/// Does nothing until a station has been set.
		/// </summary>
		public void Update()
		{
			if (station != null)
				UpdateStation(station);
		}

        public void SetNavigationList(IList<Mobile.Contracts.NavigationType> type)
        {
            navigationTypes = type;
        }

	    /// <summary>
	    /// Replaces the list rows and keeps the checklist and storage factory for
	    /// GetPosChecklistHelper; handlers already in checklistMap keep their old checklist and
	    /// storage until the station changes.
	    /// </summary>
	    public void UpdatePosition(IEnumerable<IPosition> positions, IChecklist checklist, Func<IPosition, IChecklist ,IChecklistStorage> storageProvider)
	    {
            positionAdapter.SetItems(positions.ToArray());
	        positionChecklist = checklist;
	        positionChecklistStorageProvider = storageProvider;
	    }

	    public void SavePositionChecklist()
	    {
	        // Without a position checklist there are no handlers to notify.
	        if (positionChecklist == null)
	            return;
	        foreach (var pos in station.Positions)
	        {
                // Data is already stored
                // This is only to notify listener
	            var helper = GetPosChecklistHelper(pos);
	            // GetPosChecklistHelper creates a handler for any position not yet seen, so every
	            // position of the station gets this call, not only those shown in rows.
	            helper.ReadData(false);
	        }
	    }

        /// <summary>
        /// The camera writes the picture straight into file through ExtraOutput; the result comes
        /// back to this fragment under requestCode, and itemNumber is not used here.
        /// </summary>
        public void StartCameraInteraction(IFile file, long itemNumber, int requestCode)
        {
            var intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
            var f = new Java.IO.File(file.FileName);
            var outputFileUri = Android.Net.Uri.FromFile(f);
            intent.PutExtra(Android.Provider.MediaStore.ExtraOutput, outputFileUri);
            log.DebugFormat("StartSystemCamera code:{0}", requestCode);
            StartActivityForResult(intent, requestCode);
        }

		public void UpdateStation(IPresentationStation station)
		{
			// Cached checklist handlers belong to the previous station's positions, so they are
			// dropped when the id changes or the station is cleared; the same id keeps them.
			if (station == null || this.station?.Id != station.Id)
			{
				checklistMap.Clear();
			}

			// Stored before the view check so OnCreateView can draw it later.
			this.station = station;

			if (View == null)
				return;

			// A request left pending is retried before drawing; if a subscriber now takes it, this
			// update stops here and does not redraw.
			if (pendingRequestedStation != null && station != null)
			{
				var pending = pendingRequestedStation;
				pendingRequestedStation = null;
				if (OnRequestStationActivation(pending))
					return;
			}

			// The positions panel shows only when the station has at least one position.
			this.panelPosition.Visibility = station != null && station.Positions.Any() ? ViewStates.Visible : ViewStates.Gone;
			this.UpdateView();
		}

        /// <summary>
        /// Returns true when a subscriber received the request; otherwise stores it as pending and
        /// returns false, and a later request replaces an earlier one.
        /// </summary>
        public bool OnRequestStationActivation(IPresentationStation s)
        {
            if (RequestStationActivation != null)
            {
                RequestStationActivation(this, new StationEventArgs(s));
                return true;
            }
            pendingRequestedStation = s;
            return false;
        }

		public void OnMediaScannerConnected()
		{
			//Get all photos and notice mediaScanner
			foreach (var station in this.station.Pictures())
			{
				// Each station picture is queued for scanning as an image; completions arrive
				// later in OnScanCompleted.
				connection.ScanFile(station.FileName, ImageType);
			}

			// Set after the loop, so only completions arriving after all files are queued can open
			// the viewer.
			this.filesScanned = true;
		}

		// No validity check as local StringProvider is always available
		public string GetString(StringType stringType)
		{
			return LocalStringProvider.GetString(stringType);
		}

		/// <summary>
		/// Loading and Unloading get localized text; any other type shows its enum name.
		/// </summary>
		public string GetStationType(StationType stationType)
		{
			switch (stationType)
			{
				case (StationType.Loading):
					return LocalStringProvider.GetString(StringType.Loading);
				case (StationType.Unloading):
					return LocalStringProvider.GetString(StringType.Unloading);
				default:
					return stationType.ToString();
			}
		}

		public void OnScanCompleted(string path, Android.Net.Uri uri)
		{
			// The first completion seen while the flag is set opens a viewer for its Uri; the
			// finally clears the flag and disconnects, so later completions do nothing, even when
			// that Uri was null.
			if (filesScanned)
			{
				try
				{
					if (uri != null)
					{
						var intent = new Intent(Intent.ActionView);
						intent.SetData(uri);
						StartActivity(intent);
					}
				}
				finally
				{
					filesScanned = false;
					if (connection != null)
					{
						connection.Disconnect();
						connection = null;
					}
				}
			}
		}

		/// <summary>
		/// Both picker callbacks throw NotSupportedException.
		/// </summary>
		public void OnDatePicker(DateTime dateTime, CheckListDateTimeView caller)
		{
			throw new NotSupportedException();
		}

		public void OnTimePicker(DateTime dateTime, CheckListDateTimeView caller)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The checklist asks for a picture, gallery pick or signature for an item; these three
		/// methods only pass the item number on as events.
		/// </summary>
		public void TakePictureAction(long itemNumber)
		{
		    TakePictureRequest?.Invoke(this, new ValueEventArgs<long>(itemNumber));
		}

		public void OpenGalleryAction(long itemNumber)
		{
		    OpenGalleryRequest?.Invoke(this, new ValueEventArgs<long>(itemNumber));
		}

		public void SignAction(long itemNumber)
		{
		    SignatureRequest?.Invoke(this, new ValueEventArgs<long>(itemNumber));
		}

		private void LabelStationPictureOnClick(object sender, EventArgs eventArgs)
		{
			var myIntent = new Intent(Activity, typeof(StationPicturesActivity));
			// Hands the viewer only the file names of the station pictures, under the extra key it
			// reads.
			myIntent.PutStringArrayListExtra("StationPictureNames", station.Pictures().Select(p => p.FileName).ToList());
			StartActivity(myIntent);
		}

		private void LabelStationSignatureOnClick(object sender, EventArgs e)
		{
			// Signature and weight clicks reuse FunctionsRequest with a request code that picks
			// the dialog; sender is the clicked view, not this fragment.
			FunctionsRequest?.Invoke(sender, new FunctionsDialogEventArgs { FunctionsDialogRequest = FunctionsDialogRequestCode.Signature });
		}

        private void LabelWeightOnClick(object sender, EventArgs eventArgs)
		{
			FunctionsRequest?.Invoke(sender, new FunctionsDialogEventArgs { FunctionsDialogRequest = FunctionsDialogRequestCode.Weight });
		}

		private void AddressClick(object sender, EventArgs e)
		{
			// Don't allow multiple dialogs
            var navigationStrings = new string[navigationTypes.Count];
            // Each navigation type's integer value is used as an index into the string array; a
            // type with value 2 gets the third string.
            var allNavString = Activity.Resources.GetStringArray(Resource.Array.NavigationArray);
		    var i = 0;
		    foreach (var nav in navigationTypes)
		        navigationStrings[i++] = allNavString[(int) nav];

		    // If the last choice is not offered in the current list, the first entry is
		    // preselected.
		    var select = navigationTypes.IndexOf(this.lastNavChoice);
		    if (select == -1) select = 0;

			var builder = new AlertDialog.Builder(Activity);
			// A dialog still open is dismissed before the new one is shown.
			alertDialog?.Dismiss();
			alertDialog = builder.SetTitle(Resource.String.StationDetail_NavigationHeader)
                .SetSingleChoiceItems(navigationStrings, select, NavigationTypeChanged)
                .SetCancelable(true)
				.SetNegativeButton(Resource.String.Dialog_Cancel, CancelAlertDialog)
                .SetPositiveButton(Resource.String.Dialog_Ok, NavigationConfirmed)
				.Show();
		}

		private void FunctionsButtonOnClick(object sender, EventArgs eventArgs)
		{
			FunctionsRequest?.Invoke(sender, new FunctionsDialogEventArgs { FunctionsDialogRequest = FunctionsDialogRequestCode.WorkStart });
		}

		/// <summary>
		/// The choice is only sent and saved as default when someone listens; without a subscriber
		/// OK changes nothing.
		/// </summary>
		private void NavigationConfirmed(object sender, EventArgs e)
		{
			if (RequestExternalNavigation != null)
			{
                RequestExternalNavigation(this, new NavigationSelectionArgs(this.lastNavChoice));
			    PreferenceManager.Instance.DefaultNavigation = this.lastNavChoice;
			}
		}

	    /// <summary>
	    /// e.Which is the index in navigationStrings, which follows the order of navigationTypes.
	    /// </summary>
	    private void NavigationTypeChanged(object sender, DialogClickEventArgs e)
	    {
	        this.lastNavChoice = this.navigationTypes[e.Which];
	    }

        /// <summary>
        /// Fills one list row; SoloAdapter passes newView false when it reuses a row that showed
        /// another position.
        /// </summary>
        private void UpdatePositionView(IPosition position, View view, bool newView)
		{
            var viewImpl = (PositionItemView)view;
            // Before the old children are removed, the row's previous handler gets the same
            // ReadData call SavePositionChecklist makes.
            if (!newView)
		    {
                viewImpl.ChecklistHelper?.ReadData(false);
                viewImpl.RemoveAllViews();
		    }
            viewImpl.Orientation = Android.Widget.Orientation.Vertical;
		    viewImpl.Position = position;

            // Avoids copying when Lines is already an array; stays null when the position has no
            // details or lines.
            var dynLines = position.Details?.Lines as IDetailXmlDynText[] ?? position.Details?.Lines?.ToArray();
		    // Lines are added only when the first element exists and is not null.
		    if ((dynLines?.FirstOrDefault()) != null)
		    {
                AddLines(viewImpl, dynLines);
		    }

            // Only execute if there are checklists
		    viewImpl.ChecklistHelper = GetPosChecklistHelper(position);
            // The handler is null when no position checklist is set, and then no checklist is
            // built.
            viewImpl.ChecklistHelper?.RebuildStruct(viewImpl, true);
            viewImpl.ChecklistHelper?.SetData();
        }

	    private ChecklistHandler GetPosChecklistHelper(IPosition position)
	    {
	        ChecklistHandler helper = null;
            // The existing handler is reused when the position number is already cached; a new one
            // is made only when a checklist is set, so without one null is returned.
            if (positionChecklist != null && !checklistMap.TryGetValue(position.Number, out helper))
	        {
	            helper = new ChecklistHandler(Activity, this);
                helper.Checklist = positionChecklist;
                helper.Storage = positionChecklistStorageProvider(position, positionChecklist);
                checklistMap.Add(position.Number, helper);
            }
	        return helper;
	    }

		private void BuildDynamicPositionLines(int cnt)
		{
			try
			{
				// Header shows the position count through a format string, falling back to the
				// plain title when the string is missing.
				var s = Resources.GetString(Resource.String.StationDetail_PositionDetailsNum);
				if (s != null)
					labelPositionsHeader.Text = string.Format(s, cnt);
				else
					labelPositionsHeader.SetText(Resource.String.StationDetail_PositionDetails);

				positionsList.Visibility = ViewStates.Visible;
			}
			catch
			{
				// Any failure while setting the header hides the whole position list.
				positionsList.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Redraws everything from this.station; with no station it hides the station fields but
		/// leaves buttons and the functions button to the code after the branch.
		/// </summary>
		private void UpdateView()
		{
			if (this.station != null)
			{
				// HeaderView
				int cnt = station.TransportOrders != null ? station.TransportOrders.Length : 0;
				// Only more than one transport order gets the counted title; zero, one or none use
				// the plain title.
				if (cnt > 1)
				{
					var s = Resources.GetString(Resource.String.StationDetail_TargetNum);
					if (s != null)
						this.labelTarget.Text = string.Format(s, cnt);
					else
						this.labelTarget.SetText(Resource.String.StationDetail_Target);
				}
				else
				{
					this.labelTarget.SetText(Resource.String.StationDetail_Target);
				}
				// Order is country, zip with city, then street: Country "DE", City "Town", Zip
				// "12345", Street "Main 1" gives "DE, 12345 Town, Main 1".
				this.labelAddress.SetTextOrHide(string.Format("{0}, {2} {1}, {3}", station.Country, station.City, station.Zip, station.Street));
				// A station without a planned date passes an empty string.
				this.labelDate.SetTextOrHide(station.LocalPlannedFrom?.ToString(PreferenceManager.Instance.DateTimeFormat) ?? string.Empty);

			    BuildDynamicLines(station.Detail);
				BuildDynamicPositionLines(station.Positions.Count());

				this.labelTourId.SetTextOrHide(station.PresentationTour.CarloTourNr.ToString(CultureInfo.InvariantCulture));

				// FooterView
				UpdateAttachments();
				UpdateDocuments();
				UpdateAssocStations(station.AssociatedStations);
			}
			else
			{
				// No station selected
				this.labelAddress.Visibility = ViewStates.Gone;
				this.labelDate.Visibility = ViewStates.Gone;
				this.labelTourId.Visibility = ViewStates.Gone;
				this.positionsList.Visibility = ViewStates.Gone;
				this.panelInfoXml.Visibility = ViewStates.Gone;
				this.panelContact.Visibility = ViewStates.Gone;
				this.panelAssocStation.Visibility = ViewStates.Gone;
			}

			// Runs whether or not a station is set, so rights and the enabled flag always reach
			// the buttons.
			functionsButton.Enabled = FunctionsEnabled;
			UpdateStateButtons();
		}

		private void UpdateDocuments()
		{
			this.RemoveOldViews(documentsList);
			var state = ViewStates.Gone;

			// A null document list is treated as empty.
			IList<IFileEx> docs = station.CarloDocuments()?.ToList() ?? new List<IFileEx>(0);

			if (docs.Any())
			{
				foreach (var doc in docs)
				{
					this.AddDocument(documentsList, doc);
				}
				state = ViewStates.Visible;
			}
			// The incoming panel shows only when at least one document was added.
			panelIncomming.Visibility = state;
		}

		/// <summary>
		/// The outgoing panel shows when any of pictures, signatures or weight is present, and
		/// stays hidden otherwise.
		/// </summary>
		private void UpdateAttachments()
		{
			var state = ViewStates.Gone;

			var pStatus = station.GetPicturesStatus();
			if (pStatus != TransmissionStatus.None)
			{
				labelPictureStatus.Text = GetTrasmissionStatusString(pStatus);
				panelPicturesPanel.Visibility = ViewStates.Visible;
				state = ViewStates.Visible;
			}
			else
			{
				panelPicturesPanel.Visibility = ViewStates.Gone;
			}

			pStatus = station.GetSignaturesStatus();
			if (pStatus != TransmissionStatus.None)
			{
				labelSignatureStatus.Text = GetTrasmissionStatusString(pStatus);
				panelSignaturePanel.Visibility = ViewStates.Visible;
				state = ViewStates.Visible;
			}
			else
			{
				panelSignaturePanel.Visibility = ViewStates.Gone;
			}

			// Weight is shown with the unit kg appended, for example "Weight 1200 kg" with a
			// localized prefix.
			if (station.Weight != null)
			{
				labelWeight.Visibility = ViewStates.Visible;
				state = ViewStates.Visible;
				labelWeight.Text = $"{Resources.GetString(Resource.String.StationDetail_Weight)} {station.Weight} kg";
			}
			else
			{
				labelWeight.Visibility = ViewStates.Gone;
			}

			// Removing a handler that is not subscribed has no effect; only OnCreateView adds it,
			// so once removed it stays off until the view is recreated.
			if (!WeightSetManually)
			{
				labelWeight.Click -= LabelWeightOnClick;
				labelWeight.PaintFlags &= ~PaintFlags.UnderlineText;
			}

            panelOutgoing.Visibility = state;
		}

		/// <summary>
		/// Only Transferred gets its own text; every other status passed here is shown as pending.
		/// </summary>
		private string GetTrasmissionStatusString(TransmissionStatus status)
		{
			if (status == TransmissionStatus.Transferred)
				return GetString(Resource.String.StationDetail_StatusTransferred);
            
			return GetString(Resource.String.StationDetail_StatusPending);
		}

		/// <summary>
		/// Applies station type, user rights and current status to the status buttons, called after
		/// every redraw and after each button press.
		/// </summary>
		private void UpdateStateButtons()
		{
		    if (this.station != null)
		    {
		        // Buttons and functions are shown only for loading and unloading stations; with no
		        // station their visibility is left as it was.
		        if (this.station.Type == StationType.Loading || this.station.Type == StationType.Unloading)
		        {
		            this.buttonsPanel.Visibility = ViewStates.Visible;
		            this.functionsButton.Visibility = ViewStates.Visible;
                    // Only the work start button changes image with the station type; the others
                    // were set once in OnCreateView.
                    var loadingImage = new StateListDrawable();
                    if (this.station.Type == StationType.Loading)
                    {
                        loadingImage.AddState(new[] { Android.Resource.Attribute.StatePressed }, this.Resources.GetDrawable(Resource.Drawable.Beladen_dark));
                        loadingImage.AddState(new int[] { }, this.Resources.GetDrawable(Resource.Drawable.Beladen));
                    }
                    else
                    {
                        loadingImage.AddState(new[] { Android.Resource.Attribute.StatePressed }, this.Resources.GetDrawable(Resource.Drawable.Entladen_dark));
                        loadingImage.AddState(new int[] { }, this.Resources.GetDrawable(Resource.Drawable.Entladen));
                    }
                    this.workStartButton.SetImageDrawable(loadingImage);
		        }
                else
                {
                    this.buttonsPanel.Visibility = ViewStates.Gone;
                    this.functionsButton.Visibility = ViewStates.Gone;
                }
            }
		    
            // All buttons are released first so exactly the one matching the current status, if
            // any, ends up pressed.
            foreach (var button in buttonMap.Values)
			{
				button.PermanentPressed = false;
			}

			SetButtonsAvailable(this.StatusUserRightArrival, (ImageView)buttonMap[StationStatus.Arrived]);
			SetButtonsAvailable(this.StatusUserRightBeginLoadingUnloading, (ImageView)buttonMap[StationStatus.LoadingStarted]);
			SetButtonsAvailable(this.StatusUserRightEndLoadingUnloading, (ImageView)buttonMap[StationStatus.LoadingEnded]);
			SetButtonsAvailable(this.StatusUserRightDeparture, (ImageView)buttonMap[StationStatus.Left]);

			// A status of None or one not in the map leaves every button released.
			var stationStatus = this.station?.Status;
			if (stationStatus != null && stationStatus != StationStatus.None && buttonMap.ContainsKey(stationStatus.Value))
			{
				buttonMap[stationStatus.Value].PermanentPressed = true;
			}
		}

		private void StateButtonTouched(object sender, View.TouchEventArgs e)
		{
            log.DebugFormat("StateButtonTouched Event:{0} Handled:{1}", e.Event, e.Handled );

			// Not marking the touch handled lets the view's own handling run, such as its pressed
			// state.
			e.Handled = false;   
			// Only the Down action reports, so one touch gives one status request.
			if (e.Event.Action == MotionEventActions.Down)
			{
				StateButtonClicked(sender, e);
			}
		}

		private void StateButtonClicked(object sender, EventArgs eventArgs)
		{
            log.DebugFormat("StateButtonClicked Event:{0}", eventArgs);
            if (DirectStationStatus == null)
				return;

			// Finds the status whose button is the sender; only the first match is used.
			var status = buttonMap.Where(pair => pair.Value.Equals(sender)).Select(pair => pair.Key);
			foreach (var sts in status)
			{
				DirectStationStatus(this, new StationStatusEventArgs(this.station, sts, null));
				break; // there shall be only one
			}

			// Buttons are redrawn from station.Status, so the pressed button moves only once the
			// owner has updated the station.
			UpdateStateButtons();
		}

		private void UpdateAssocStations(IEnumerable<IStation> associatedStations)
		{
			RemoveOldViews(assocStationList);
			var state = ViewStates.Gone;
			
			// Avoids copying when already an array.
			var assocArr = associatedStations as IStation[] ?? associatedStations.ToArray();
			if (assocArr.Any())
			{
				// One associated station gets the singular label, several get a plural label with
				// the count. A loading station lists unloading stations; any other type lists
				// loading stations.
				if (assocArr.Length == 1)
				{
					labelAssocLabel.SetText(station.Type == StationType.Loading ? Resource.String.StationDetail_AssociatedUnloadingStation : Resource.String.StationDetail_AssociatedLoadingStation);
				}
				else
				{
                    var description = Android.App.Application.Context.GetString(station.Type == StationType.Loading ? Resource.String.StationDetail_AssociatedUnloadingStations : Resource.String.StationDetail_AssociatedLoadingStations);
				    labelAssocLabel.Text = string.Format(description, assocArr.Length);
				}
				labelAssocLabel.Visibility = ViewStates.Visible;

				// Starts false so no separator comes before the first station; three stations get
				// two separators.
				bool next = false;
				foreach (IStation assocStation in assocArr)
				{
                    AddSepLine(assocStationList, ref next);
				    AddAssocStations(assocStationList, assocStation);
				}
				state = ViewStates.Visible;
			}
			panelAssocStation.Visibility = state;
		}

		/// <summary>
		/// Adds a separator on every call after the first and sets next, so lines only appear
		/// between items.
		/// </summary>
		private void AddSepLine(LinearLayout layout, ref bool next)
		{
            if (next)
                this.Activity.LayoutInflater.Inflate(Resource.Layout.SeparationLine, layout);
            next = true;
        }

		/// <summary>
		/// Clears and refills the three detail areas from the station's detail lines; any exception
		/// hides the info panel only.
		/// </summary>
		private void BuildDynamicLines(IDetailXml details)
		{
			this.RemoveOldViews(panelInfoXml);
			this.RemoveOldViews(contactXml);
			this.RemoveOldViews(groupsXml);
			try
			{
				if (details?.Lines != null)
				{
					var dynLines = details.Lines as IDetailXmlDynText[] ?? details.Lines.ToArray();
					// Main footer lines whose name starts with "#GR#" go to the group panel, all
					// others to the info panel.
					this.AddLines(panelInfoXml, dynLines.Where(dyn => dyn.LineGroup == LineGroup.MainFooter && !dyn.Name.StartsWith("#GR#")).ToArray());
					this.AddGroupLines(groupsXml, dynLines.Where(dyn => dyn.LineGroup == LineGroup.MainFooter && dyn.Name.StartsWith("#GR#")).ToArray());
					var contactLines = dynLines.Where(dyn => dyn.LineGroup == LineGroup.Contact).ToArray();
					this.AddLines(contactXml, contactLines);
					// The contact panel shows when there are contact lines, and the check below
					// can still show it for a contact name or company.
					panelContact.Visibility = contactLines.Any() ? ViewStates.Visible : ViewStates.Gone;
				}
				else
				{
					this.panelInfoXml.Visibility = ViewStates.Gone;
					this.contactXml.Visibility = ViewStates.Gone;
					this.groupsXml.Visibility = ViewStates.Gone;
					this.panelContact.Visibility = ViewStates.Gone;
				}

				// A contact company or name shows the contact panel even without any contact
				// lines.
				if (!string.IsNullOrWhiteSpace(this.station.ContactCompany) || !string.IsNullOrWhiteSpace(this.station.ContactName))
				{
					labelContactCompany.SetTextOrHide(this.station.ContactCompany);
					labelContactPerson.SetTextOrHide(this.station.ContactName);
					this.panelContact.Visibility = ViewStates.Visible;
				}
			}
			catch (Exception)
			{
				this.panelInfoXml.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Each document gets its own view with a click handler that opens it.
		/// </summary>
		private void AddDocument(ViewGroup viewGroup, IFileEx document)
		{
			var docView = (CarloDocumentView)this.Activity.LayoutInflater.Inflate(Resource.Layout.StationDetailsCarloDocument, null);
			docView.Click += DocumentClicked;
			docView.Document = document;
			viewGroup.AddView(docView);
		}

		private void DocumentClicked(object sender, EventArgs e)
		{
			var methodColledView = sender as CarloDocumentView;
			if (methodColledView?.Document == null)
				return;

			try
			{
                string mimeType = null;
			    // Takes the extension of the file name; ".PDF " would become "PDF" after trimming
			    // dots and spaces.
			    var extension = Path.GetExtension(methodColledView.Document.FileName);
			    if (!string.IsNullOrWhiteSpace(extension))
			    {
			        extension = extension.Trim('.', ' ');
                    mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
			    }

			    var intent =  new Intent(Intent.ActionView);
				// Without a MIME type only the file Uri is set and a chooser asks the user which
				// app to use.
				if (string.IsNullOrWhiteSpace(mimeType))
                {
                    log.DebugFormat("MIME type not found, file extension: {0}", extension);
                    intent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(methodColledView.Document.FileName)));
                    intent = Intent.CreateChooser(intent, this.Resources.GetString(Resource.String.StationDetail_SelectApplication));
                }
                else
                {
                    intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(methodColledView.Document.FileName)), mimeType);
                }
                // Exceptions from starting the activity, such as no app able to open the file, are
                // logged and the click is ignored.
                StartActivity(intent);
			}
			catch (Exception ex)
			{
			    log.Error(ex);
			}
		}

		private void AddAssocStations(ViewGroup viewGroup, IStation asocStation)
		{
			var newView = Activity.LayoutInflater.Inflate(Resource.Layout.StationDetailsAssocStation, null);
			AssocStationConverter(asocStation, newView);
			viewGroup.AddView(newView);
		}

		/// <summary>
		/// Accepts a View but adds to it as a ViewGroup; the target is shown only when there is at
		/// least one line.
		/// </summary>
		private void AddLines(View viewGroup, IDetailXmlDynText[] lines)
		{
			foreach (var line in lines)
			{
				var newView = this.Activity.LayoutInflater.Inflate(Resource.Layout.StationDetailsItem, null);
				this.DynamicLineConverter(line, newView);
				((ViewGroup)viewGroup).AddView(newView);
			}
			viewGroup.Visibility = lines.Any() ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Lines marked NewBlock become group titles; the lines with the same name and no NewBlock
		/// flag become its rows.
		/// </summary>
		private void AddGroupLines(ViewGroup viewGroup, IDetailXmlDynText[] lines)
		{
			foreach (var line1 in lines.Where(line => line.NewBlock))
			{
				var view = this.Activity.LayoutInflater.Inflate(Resource.Layout.StationDetailsItemGroup, null);
				var textView = view.FindViewById<TextView>(Resource.Id.StationDetailsItemGroup_Text);
				var linLayout = view.FindViewById<LinearLayout>(Resource.Id.StationDetail_GroupXml);

				textView.Text = line1.Value;
				var myLine1 = line1;

				// A title matching no rows is skipped, so empty groups never appear and the group
				// panel becomes visible only when one group is added.
				var myLines = lines.Where(line => !line.NewBlock && line.Name == myLine1.Name).ToArray();
				if (myLines.Any())
				{
					this.AddLines(linLayout, myLines);
					viewGroup.AddView(view);
					viewGroup.Visibility = ViewStates.Visible;
				}
			}
		}

		private void RemoveOldViews(ViewGroup viewGroup)
		{
			viewGroup.RemoveAllViews();
		}

        #region Converter
		
		/// <summary>
		/// Same address order as the header; a missing date passes null to the text setter.
		/// </summary>
		private void AssocStationConverter(IStation partnerStation, View convertview)
		{
			var address = convertview.FindViewById<TextView>(Resource.Id.StationDetail_AssociatedAddress);
			var date = convertview.FindViewById<TextView>(Resource.Id.StationDetail_AssociatedDate);
			address.SetTextOrHide(string.Format("{0}, {2} {1}, {3}", partnerStation.Country, partnerStation.City, partnerStation.Zip, partnerStation.Street));
			date.SetTextOrHide(partnerStation.LocalPlannedFrom?.ToString(PreferenceManager.Instance.DateTimeFormat));
		}

		/// <summary>
		/// Fills one detail row: title on the left, value on the right, with link handling chosen
		/// by the text type.
		/// </summary>
		private void DynamicLineConverter(IDetailXmlDynText item, View convertview)
		{
			var line = convertview.FindViewById<View>(Resource.Id.StationDetailsItem_Line);
			var titleView = convertview.FindViewById<TextView>(Resource.Id.StationDetailsItem_LeftText);
			var textView = convertview.FindViewById<TextView>(Resource.Id.StationDetailsItem_RightText);

			line.Visibility = ViewStates.Gone;
			// The title shows only for a non-empty name that is neither a block title nor a group
			// name.
			titleView.Visibility = (!item.NewBlock && item.Name.Length > 0 && !item.Name.StartsWith("#GR#")) ? ViewStates.Visible : ViewStates.Gone;
			titleView.Text = item.Name;

            // Lowercased only to find the anchor tags in any case; the value itself is rendered
            // unchanged.
            string img = (item.Value ?? string.Empty).ToLowerInvariant();
            // HTML with an anchor is rendered as HTML with clickable links and returns early;
            // other LinkHtml values fall through to URL autolinking below.
            if (item.TextType == TextType.LinkHtml && img.Contains("<a") && img.Contains("</a>"))
            {
#pragma warning disable CS0618 // Type or member is obsolete
                textView.TextFormatted = Html.FromHtml(item.Value);
#pragma warning restore CS0618 // Type or member is obsolete
                textView.MovementMethod = LinkMovementMethod.Instance;
                return;
            }

            switch (item.TextType)
		    {
		        case TextType.LinkEmail:
		            textView.AutoLinkMask = MatchOptions.EmailAddresses;
		            break;
		        case TextType.LinkPhone:
		            textView.AutoLinkMask = MatchOptions.PhoneNumbers;
		            break;
		        case TextType.LinkAll:
		            textView.AutoLinkMask = MatchOptions.All;
		            break;
		        case TextType.LinkHtml:
		            textView.AutoLinkMask = MatchOptions.WebUrls;
		            break;
		        default:
		            // Plain text is still linked as a phone number when IsPhoneNumber matches.
		            textView.AutoLinkMask = IsPhoneNumber(item.Value) ? MatchOptions.PhoneNumbers : MatchOptions.None;
		            break;
		    }
            // The text is set after the autolink mask, because the mask takes effect when the text
            // is set.
            textView.Text = item.Value;
		}

        #endregion

        #region Helper

        /// <summary>
        /// Maps a user right to the button's state; any other right leaves the button unchanged.
        /// </summary>
        private void SetButtonsAvailable(UserRights status, ImageView imageView)
		{
			switch (status)
			{
				case UserRights.NotAvailableHide:
					// Invisible keeps the button's space in the row.
					imageView.Visibility = ViewStates.Invisible;
					break;
				// Stays visible but cannot be clicked and is dimmed to alpha 50 of 255.
				case UserRights.NotAvailableNoVisible:
					imageView.Clickable = false;
					imageView.Enabled = false;
					imageView.SetAlpha(50);
					break;
				// Restores everything the other two cases change.
				case UserRights.AllowClick:
					imageView.Visibility = ViewStates.Visible;
					imageView.Clickable = true;
					imageView.Enabled = true;
					imageView.SetAlpha(255);
					break;
			}
		}

		/// <summary>
		/// Cancel both dismisses the dialog and releases it, while lastNavChoice keeps any tapped
		/// choice.
		/// </summary>
		private void CancelAlertDialog(object sender, EventArgs e)
		{
			alertDialog?.Dismiss();
			alertDialog = null;
		}
		private bool IsPhoneNumber(string text)
		{
            // After spaces are removed, a match is seven or more digits in a row, four digits in
            // parentheses followed by six or more, or a plus followed by ten or more; "012 345 67"
            // becomes "01234567" and matches.
            var regex = new Regex(@"(\d{7,})|(\(\d{4}\)\d{6,})|(\+\d{10,})", RegexOptions.Compiled);
            return regex.IsMatch((text ?? string.Empty).Replace(" ", string.Empty));
		}
        #endregion
    }
}
