/*
 * Shows a list of loading units, each row with a description, a quantity and two number pickers
 * for given and taken counts, and reports the edited values back as new LoadingUnit objects. A
 * SoloAdapter binds the rows through LoadingUnitConvert, which registers each row view under its
 * unit id in loadingUnitItemViews. The list reuses row views, so before a row is rebound to
 * another unit its current picker values are copied into detachedValues. They are restored when
 * that unit is bound again. GetLoadingUnits merges both dictionaries, and a unit id sits in at
 * most one of them at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Forms.UI;
using Pelbevio.InTouch.DataAccess.Objects;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Business.M4A.Presenters;
using System;
using Android.Widget;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    [Activity(Label = "@string/LoadingUnits_Label", WindowSoftInputMode = SoftInput.AdjustResize)]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(LoadingUnitsPresenter))]
    public class LoadingUnitsActivity : GpsConnectionActionBarActivity, ILoadingUnitsInteraction
    {
        /// <summary>
        /// Filled as the adapter binds rows, keyed by loading unit id; GetLoadingUnits
        /// reads its pickers, so a unit whose row was never created is not reported.
        /// </summary>
        private readonly IDictionary<int, View> loadingUnitItemViews = new Dictionary<int, View>();
        /// <summary>
        /// Picker values (given, taken) of units whose row view was reused for another unit, keyed
        /// by unit id; an entry is removed as soon as its unit gets a row again.
        /// </summary>
        private readonly IDictionary<int, Tuple<int, int>> detachedValues = new Dictionary<int, Tuple<int, int>>();
        private SoloAdapter<ILoadingUnit> loadingUnitItemsAdapter;

        public event EventHandler OkRequest;

        public event EventHandler CancelRequest;

        public void SetLoadingUnits(ICollection<ILoadingUnit> loadingUnits)
        {
            // An empty collection leaves the adapter untouched and only shows the empty-list text,
            // hiding the OK button so nothing can be confirmed.
            if(loadingUnits.Any())
            {
                // Both dictionaries refer to the previous item set, so they are cleared before
                // binding; otherwise GetLoadingUnits would still return the old ids.
                loadingUnitItemViews.Clear();
                detachedValues.Clear();
                loadingUnitItemsAdapter.SetItems(loadingUnits);
                this.FindViewById<TextView>(Resource.Id.LoadingUnits_EmptyList).Visibility = ViewStates.Gone;
                this.FindViewById<Button>(Resource.Id.LoadingUnits_OK).Visibility = ViewStates.Visible;
                this.FindViewById<ListView>(Resource.Id.LoadingUnits_ItemsList).Visibility = ViewStates.Visible;
            }
            else
            {
                this.FindViewById<TextView>(Resource.Id.LoadingUnits_EmptyList).Visibility = ViewStates.Visible;
                this.FindViewById<Button>(Resource.Id.LoadingUnits_OK).Visibility = ViewStates.Gone;
                this.FindViewById<ListView>(Resource.Id.LoadingUnits_ItemsList).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The iterator runs lazily, so the pickers are read when the caller enumerates, not when
        /// this is called; rows still on screen come first, then the values kept for reused rows.
        /// </summary>
        public IEnumerable<ILoadingUnit> GetLoadingUnits()
        {
            foreach (var loadingUnitItemView in loadingUnitItemViews)
            {
                int given = loadingUnitItemView.Value.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Given).Value;
                int taken = loadingUnitItemView.Value.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Taken).Value;
                yield return new LoadingUnit
                {
                    Id = loadingUnitItemView.Key,
                    Given = given,
                    Taken = taken
                };
            }
            foreach (var detached in detachedValues)
            {
                yield return new LoadingUnit
                {
                    Id = detached.Key,
                    Given = detached.Value.Item1,
                    Taken = detached.Value.Item2
                };
            }
        }

        private void DetachRow(View row)
        {
            // Linear search by reference; when the view is not registered, FirstOrDefault returns
            // the default pair whose Value is null, and nothing is detached.
            var entry = loadingUnitItemViews.FirstOrDefault(p => p.Value == row);
            if (entry.Value == null)
                return;
            // The values are copied before the row is reused, since LoadingUnitConvert overwrites
            // both pickers right after this call.
            detachedValues[entry.Key] = Tuple.Create(
                row.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Given).Value,
                row.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Taken).Value);
            loadingUnitItemViews.Remove(entry.Key);
        }


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LoadingUnitsActivity);
            
            this.FindViewById<Button>(Resource.Id.LoadingUnits_OK).Click += OkButtonClick;
            this.FindViewById<Button>(Resource.Id.LoadingUnits_Cancel).Click += ResetButtonClick;

            // The header is added before the adapter is assigned, an order that older Android
            // ListView versions require.
            var loadingUnitsHeader = LayoutInflater.Inflate(Resource.Layout.LoadingUnitsHeader, null);
            ListView resourcesListView = FindViewById<ListView>(Resource.Id.LoadingUnits_ItemsList);
            resourcesListView.AddHeaderView(loadingUnitsHeader);

            // Each bind calls LoadingUnitConvert with the row view and a flag telling whether it
            // was freshly inflated.
            loadingUnitItemsAdapter = new SoloAdapter<ILoadingUnit>(LoadingUnitConvert, this, Resource.Layout.LoadingUnitItem);
            resourcesListView.Adapter = loadingUnitItemsAdapter;
        }

        void OkButtonClick(object sender, EventArgs e)
        {
            // Subscribers run synchronously before Finish, so they can still read the pickers
            // through GetLoadingUnits.
            OkRequest?.Invoke(sender, e);
            Finish();
        }

        void ResetButtonClick(object sender, EventArgs e)
        {
            // Raises its event, then leaves the screen the same way the back key would.
            CancelRequest?.Invoke(sender, e);
            OnBackPressed();
        }

        /// <summary>
        /// Pickers are set up for every bound row; a recycled row first keeps its old unit's
        /// values aside, then is re-registered under the new unit's id.
        /// </summary>
        void LoadingUnitConvert(ILoadingUnit loadingUnit, View convertview, bool newview)
        {
            // A reused view still belongs to the unit it showed before; detaching it first keeps
            // that unit's edits.
            if (!newview)
            {
                DetachRow(convertview);
            }

            Tuple<int, int> kept;
            // Example: unit 7's row was reused while showing given 3 and taken 1; when unit 7 is
            // bound again, kept is (3, 1), and those values win over the unit's stored ones.
            bool restored = detachedValues.TryGetValue(loadingUnit.Id, out kept);
            if (restored)
                detachedValues.Remove(loadingUnit.Id);
            convertview.FindViewById<TextView>(Resource.Id.LoadingUnitItem_Description).Text = loadingUnit.Description;
            convertview.FindViewById<TextView>(Resource.Id.LoadingUnitItem_Quantity).Text = loadingUnit.Number.ToString();
            NumberPicker numPickerGiven = convertview.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Given);
            numPickerGiven.MinValue = 0;                   
            // Given cannot exceed the unit's Number, while taken is capped at a fixed 10000.
            numPickerGiven.MaxValue = loadingUnit.Number;
            numPickerGiven.WrapSelectorWheel = false;
            // Without kept values, a null Given defaults to the full Number: for Number 5 and
            // Given null, the picker starts at 5.
            numPickerGiven.Value = restored ? kept.Item1 : loadingUnit.Given ?? loadingUnit.Number;
            NumberPicker numPickerTaken = convertview.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Taken);
            numPickerTaken.MinValue = 0;
            numPickerTaken.MaxValue = 10000;                                
            numPickerTaken.WrapSelectorWheel = false;
            numPickerTaken.Value = restored ? kept.Item2 : loadingUnit.Taken ?? loadingUnit.Number;
            // The indexer replaces any earlier view registered for this id, so each unit keeps one
            // live row.
            loadingUnitItemViews[loadingUnit.Id] = convertview;
        }
    }
}
