using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Pelbevio.Mobile.Forms.UI;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// The activity that shows the list of the vehicle's tours; a tapped tour shows its stations.
    /// </summary>
    [Activity(Label = "@string/Tour_Label")]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(M4ATourListPresenter))]
    public class TourActivity : MenuActionBarActivity, ITourInteraction
    {
        /// <summary>
        /// The list of tours.
        /// </summary>
        private SoloAdapter<IPresentationTour> listAdapter;

        /// <summary>
        /// Occurs when the details (the stations) of a tour are requested.
        /// </summary>
        public event EventHandler<TourEventArgs> ShowDetails;

        /// <summary>
        /// Gets the menu identifier.
        /// </summary>
        protected override int ActivityMenuId
        {
            get
            {
                return Resource.Id.Menu_Tours;
            }
        }

        /// <summary>
        /// Update the list.
        /// </summary>
        /// <param name="tours">Tours to show.</param>
        public void Update(IEnumerable<IPresentationTour> tours)
        {
            var list = tours.ToList();
            Log.Debug("Update count=" + list.Count);
            listAdapter.SetItems(list);
        }

        /// <summary>
        /// Creates view.
        /// </summary>
        /// <param name="bundle">Instance state</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Tour);
            var list = FindViewById<ListView>(Android.Resource.Id.List);
            list.SetBackgroundResource(Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape ? Resource.Drawable.TourLandscape : Resource.Drawable.TourPortrait);

            // Each row is filled by the tour info adapter, which sets every field of a reused row.
            list.Adapter = listAdapter = new SoloAdapter<IPresentationTour>(new TourInfoAdapter().UpdateView, this, Resource.Layout.TourListitem);
            list.ItemClick += OnListItemClick;
        }

        /// <summary>
        /// Occurs when a list item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="itemClickEventArgs">The <see cref="AdapterView.ItemClickEventArgs"/> instance containing the event data.</param>
        private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            ShowDetails?.Invoke(this, new TourEventArgs(listAdapter.GetItem(itemClickEventArgs.Position)));
        }
    }
}
