using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.Mobile.Forms.UI;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// The activity that shows the list of checklists
    /// </summary>
    [Activity(Label = "@string/Menu_Checklists")]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(GeneralChecklistPresenter))]
    public class GeneralChecklistActivity : MenuActionBarActivity, IGeneralChecklistInteraction
    {
        /// <summary>
        /// The list of checklists
        /// </summary>
        private SoloAdapter<IChecklist> listAdapter;

        /// <summary>
        /// Gets the menu identifier.
        /// </summary>
        /// <value>
        /// The menu identifier.
        /// </value>
        protected override int ActivityMenuId
        {
            get
            {
                return Resource.Id.Menu_Checklists;
            }
        }

        /// <summary>
        /// Occours when checklist details are requested.
        /// </summary>
        public event EventHandler<ValueEventArgs<IChecklist>> ShowDetails;

        /// <summary>
        /// Update the list.
        /// </summary>
        /// <param name="checklists">Chackcists to show.</param>
        public void Update(IEnumerable<IChecklist> checklists)
        {
            // Avoids enumerating the sequence twice when it is already a list; SetItems still gets
            // a fresh copy.
            var cl = checklists as IList<IChecklist> ?? checklists.ToList();
            Log.Debug("Update count=" + cl.Count());
            listAdapter.SetItems(cl.ToList());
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
            // Rows use the platform's single-line layout, so UpdateView fills only Text1.
            list.Adapter = listAdapter = new SoloAdapter<IChecklist>(UpdateView, this, Android.Resource.Layout.SimpleListItem1);
            list.ItemClick += OnListItemClick;
        }

        /// <summary>
        /// Occurs when a list item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="itemClickEventArgs">The <see cref="AdapterView.ItemClickEventArgs"/> instance containing the event data.</param>
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            if (ShowDetails != null)
            {
               // Position maps straight onto the adapter items, which holds as long as the list
               // has no header views.
               var location = listAdapter.GetItem(itemClickEventArgs.Position);
               ShowDetails(this, new ValueEventArgs<IChecklist>(location));
            }
        }

        /// <summary>
        /// Updates elements in the view.
        /// </summary>
        /// <param name="item">Checklist taken from repository.</param>
        /// <param name="view">Prepared row view.</param>
        /// <param name="newView">True to reset everything.</param>
        private void UpdateView(IChecklist item, View view, bool newView)
        {
            {
                view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.Designation;
            }
        }
    }
}
