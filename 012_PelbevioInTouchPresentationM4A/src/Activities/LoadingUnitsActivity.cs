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
        /// Filled only as the adapter inflates new rows, keyed by loading unit id; GetLoadingUnits
        /// reads its pickers, so a unit whose row was never created is not reported.
        /// </summary>
        private readonly IDictionary<int, View> loadingUnitItemViews = new Dictionary<int, View>();
        private SoloAdapter<ILoadingUnit> loadingUnitItemsAdapter;

        public event EventHandler OkRequest;

        public event EventHandler CancelRequest;

        public void SetLoadingUnits(ICollection<ILoadingUnit> loadingUnits)
        {
            // An empty collection keeps the previous rows and hides the list and OK button,
            // leaving only the empty-list text.
            if(loadingUnits.Any())
            {
                // Cleared before the adapter gets the new items so rows from an earlier list do
                // not linger or collide on the same id.
                loadingUnitItemViews.Clear();
                loadingUnitItemsAdapter.SetItems(loadingUnits);
            }
            else
            {
                this.FindViewById<TextView>(Resource.Id.LoadingUnits_EmptyList).Visibility = ViewStates.Visible;
                this.FindViewById<Button>(Resource.Id.LoadingUnits_OK).Visibility = ViewStates.Gone;
                this.FindViewById<ListView>(Resource.Id.LoadingUnits_ItemsList).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Lazy: picker values are read when the sequence is enumerated, not when this is called,
        /// so enumerate before the views go away.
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
        }


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LoadingUnitsActivity);
            
            this.FindViewById<Button>(Resource.Id.LoadingUnits_OK).Click += OkButtonClick;
            this.FindViewById<Button>(Resource.Id.LoadingUnits_Cancel).Click += ResetButtonClick;

            var loadingUnitsHeader = LayoutInflater.Inflate(Resource.Layout.LoadingUnitsHeader, null);
            ListView resourcesListView = FindViewById<ListView>(Resource.Id.LoadingUnits_ItemsList);
            resourcesListView.AddHeaderView(loadingUnitsHeader);

            loadingUnitItemsAdapter = new SoloAdapter<ILoadingUnit>(LoadingUnitConvert, this, Resource.Layout.LoadingUnitItem);
            resourcesListView.Adapter = loadingUnitItemsAdapter;
        }

        void OkButtonClick(object sender, EventArgs e)
        {
            OkRequest?.Invoke(sender, e);
            Finish();
        }

        void ResetButtonClick(object sender, EventArgs e)
        {
            CancelRequest?.Invoke(sender, e);
            OnBackPressed();
        }

        /// <summary>
        /// Pickers are set up only for newly created rows; a recycled row keeps its old unit and
        /// values and is not re-registered, because Add would throw on a duplicate id.
        /// </summary>
        void LoadingUnitConvert(ILoadingUnit loadingUnit, View convertview, bool newview)
        {
            if (newview)
            {
                convertview.FindViewById<TextView>(Resource.Id.LoadingUnitItem_Description).Text = loadingUnit.Description;
                convertview.FindViewById<TextView>(Resource.Id.LoadingUnitItem_Quantity).Text = loadingUnit.Number.ToString();
                NumberPicker numPickerGiven = convertview.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Given);
                numPickerGiven.MinValue = 0;                   
                // Given is capped at the unit count, so for Number 12 the driver can pick 0 to 12.
                numPickerGiven.MaxValue = loadingUnit.Number;
                numPickerGiven.WrapSelectorWheel = false;
                // With no value recorded yet, both pickers start at the full count, e.g. 12 given
                // and 12 taken.
                numPickerGiven.Value = loadingUnit.Given ?? loadingUnit.Number;
                NumberPicker numPickerTaken = convertview.FindViewById<NumberPicker>(Resource.Id.LoadingUnitItem_Taken);
                numPickerTaken.MinValue = 0;
                // Taken is not tied to the count; anything from 0 to 10000 can be picked.
                numPickerTaken.MaxValue = 10000;                                
                numPickerTaken.WrapSelectorWheel = false;
                numPickerTaken.Value = loadingUnit.Taken ?? loadingUnit.Number;
                loadingUnitItemViews.Add(loadingUnit.Id, convertview);
            }
        }
    }
}
