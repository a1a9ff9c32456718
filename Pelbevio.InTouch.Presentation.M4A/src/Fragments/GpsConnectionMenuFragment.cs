using System;

using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;

using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.Common;
using AResource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    /// <summary>
    /// Menu wrapper fragment.
    /// </summary>
    public class GpsConnectionMenuFragment : Fragment, IGpsConnectionMenuInteraction
    {
        #region Fields (2) 

        /// <summary>
        /// Fields for the communication problem options
        /// </summary>
        bool comunicationProblem;

        /// <summary>
        /// Fields for the gps problem options
        /// </summary>
        bool gpsProblem;

        #endregion Fields 

        #region Properties (2) 

        /// <summary>
        /// Gets or sets a value indicating whether [communication problem].
        /// </summary>
        public bool ComunicationProblem
        {
            get
            {
                return this.comunicationProblem;
            }

            set
            {
                // The guard skips a menu rebuild when the value does not change, so repeated
                // status reports with the same flag cost nothing.
                if (this.comunicationProblem != value)
                {
                    this.comunicationProblem = value;
                    // Invalidating makes Android call OnCreateOptionsMenu again, which is where
                    // the problem item and action bar colour are rebuilt. This needs Activity to
                    // be set, so the property must not be changed before the fragment is attached.
                    this.Activity.InvalidateOptionsMenu();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [gps problem].
        /// </summary>
        public bool GpsProblem
        {
            get
            {
                return this.gpsProblem;
            }

            set
            {
                if (this.gpsProblem != value)
                {
                    this.gpsProblem = value;
                    // Same rule as ComunicationProblem: a change rebuilds the menu, and Activity
                    // must not be null at that point.
                    this.Activity.InvalidateOptionsMenu();
                }
            }
        }
        #endregion Properties 

        #region Events (1)

        /// <summary>
        /// Event to notify the change to the options fragment.
        /// </summary>
        public event EventHandler OptionsRequest;

        #endregion Events 
        #region Methods (6) 

        // Public Methods (4) 

        /// <summary>
        /// Fragment is created.
        /// </summary>
        /// <param name="savedInstanceState">Bundled saved state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this flag Android never calls OnCreateOptionsMenu for this fragment, so the
            // problem item and the action bar colour would never show.
            this.SetHasOptionsMenu(true);
        }

        /// <summary>
        /// OnCreateOptions menu.
        /// </summary>
        /// <param name="menu">Menu to append.</param>
        /// <param name="inflater">Menu inflater.</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(AResource.Menu.GpsConnectionMenu, menu);

            // The item is looked up after inflating, and every use is guarded against null, so a
            // menu resource without this id leaves the item untouched instead of throwing.
            IMenuItem optionItem = menu.FindItem(AResource.Id.Menu_ConnectionGpsProblem);

            // Both problems are checked first so that the combined title wins. With GpsProblem and
            // ComunicationProblem both true, only the combined title is shown.
            if ((optionItem != null) && this.GpsProblem && this.ComunicationProblem)
            {
                optionItem.SetVisible(true);
                optionItem.SetTitle(AResource.String.Menu_ConectionGpsProblem);
            }
            else if ((optionItem != null) && this.GpsProblem)
            {
                optionItem.SetVisible(true);
                optionItem.SetTitle(AResource.String.Menu_GpsProblem);
            }
            else if ((optionItem != null) && this.ComunicationProblem)
            {
                optionItem.SetVisible(true);
                optionItem.SetTitle(AResource.String.Menu_ConectionProblem);
            }

            // With no problem the item is hidden, so it only appears while at least one problem is
            // active.
            if ((optionItem != null) && !this.ComunicationProblem && !this.GpsProblem)
            {
                optionItem.SetVisible(false);
            }

            // A connection problem takes priority over a GPS problem for the colour. With both
            // flags set, the bar shows the offline colour even though the title names both
            // problems.
            if (this.ComunicationProblem)
            {
                this.Activity.ActionBar.SetBackgroundDrawable(Android.App.Application.Context.Resources.GetDrawable(AResource.Drawable.Actionbar_OfflineColor));
                // The split bar is coloured as well, so the lower bar on narrow screens matches
                // the top bar.
                this.Activity.ActionBar.SetSplitBackgroundDrawable(Android.App.Application.Context.Resources.GetDrawable(AResource.Drawable.Actionbar_OfflineColor));
            }
            else if (this.GpsProblem)
            {
                this.Activity.ActionBar.SetBackgroundDrawable(Android.App.Application.Context.Resources.GetDrawable(AResource.Drawable.Actionbar_GpsProblemColor));
                this.Activity.ActionBar.SetSplitBackgroundDrawable(Android.App.Application.Context.Resources.GetDrawable(AResource.Drawable.Actionbar_GpsProblemColor));
            }
            else
            {
                this.Activity.ActionBar.SetBackgroundDrawable(Android.App.Application.Context.Resources.GetDrawable(AResource.Drawable.Actionbar_DefaultColor));
                this.Activity.ActionBar.SetSplitBackgroundDrawable(Android.App.Application.Context.Resources.GetDrawable(AResource.Drawable.Actionbar_DefaultColor));
            }

            this.Activity.ActionBar.SetDisplayShowHomeEnabled(false);
        }

        /// <summary>
        /// Content view is requested.
        /// </summary>
        /// <param name="inflater">Layout inflater.</param>
        /// <param name="container">Parent view group.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        /// <returns>Fragment content view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The fragment has no view of its own. It exists only to add items to the activity's
            // action bar.
            return null;
        }

        /// <summary>
        /// Options item is selected.
        /// </summary>
        /// <param name="item">Selected item.</param>
        /// <returns>True if supported.</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Any other item falls through to the base class, so menu items from other fragments
            // keep their own handlers.
            if (item.ItemId == AResource.Id.Menu_ConnectionGpsProblem)
            {
                this.OnOptionsRequest();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Request the option fragment.
        /// </summary>
        protected virtual void OnOptionsRequest()
        {
            if (this.OptionsRequest != null)
            {
                this.OptionsRequest(this, EventArgs.Empty);
            }
        }
        #endregion Methods 
    }
}
