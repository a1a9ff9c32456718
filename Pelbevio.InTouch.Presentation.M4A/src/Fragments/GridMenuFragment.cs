namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using Android.App;
    using Android.Content.Res;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AResource = Common.Resource;

    /// <summary>
    /// The menu fragment.
    /// </summary>
    [Register("pelbevio.intouch.presentation.m4a.fragments.GridMenuFragment")]
    public class GridMenuFragment : MenuFragmentBase
    {
        #region Fields (3) 

        /// <summary>
        /// The company log out view.
        /// </summary>
        private View companylogOutView;

        /// <summary>
        /// The log out dialog fragment.
        /// </summary>
        private LogOutDialogFragment logOutDialogFragment;

        /// <summary>
        /// The quit view.
        /// </summary>
        private View quitView;

        #endregion Fields 

        #region Methods (9) 

        // Public Methods (3) 

        /// <summary>
        /// Fragment is created.
        /// </summary>
        /// <param name="savedInstanceState">Bundled saved state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetHasOptionsMenu(true);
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
            // The layout is chosen by the current orientation. Both layouts must hold every id
            // looked up below, or FindViewById returns null and the Click hookup throws.
            View view = inflater.Inflate(
                this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape ? AResource.Layout.GridMenuLandscape : AResource.Layout.GridMenuPortrait,
                null);

            this.companylogOutView = view.FindViewById(AResource.Id.GridMenu_CompanyLogout);
            this.quitView = view.FindViewById(AResource.Id.GridMenu_Quit);

            // A dialog restored by the system is reused, otherwise a new one is created; in both
            // cases its handlers are attached here so they point at this fragment instance.
            this.logOutDialogFragment = this.FragmentManager.FindFragmentByTag(LogOutDialogFragment.LogOutDialogFragmentTag) as LogOutDialogFragment
                ?? new LogOutDialogFragment();
            this.logOutDialogFragment.LogOutRequest += (s, e) => this.OnLogOffRequest();
            this.logOutDialogFragment.CompanyLogOutRequest += (s, e) => this.OnCompanyLogOffRequest();

            view.FindViewById(AResource.Id.GridMenu_Tours).Click += (s, e) => this.OnTourRequest();
            view.FindViewById(AResource.Id.GridMenu_Messages).Click += (s, e) => this.OnMessageRequest();
            view.FindViewById(AResource.Id.GridMenu_Settings).Click += (s, e) => this.OnOptionsRequest();
            // Two log-out buttons exist. OnAllowedOptionsChanged shows only one of them depending
            // on whether checklists are allowed, so both share the same handler.
            view.FindViewById(AResource.Id.GridMenu_Logout1).Click += (s, e) => this.OnLogOutClick();
            view.FindViewById(AResource.Id.GridMenu_Logout2).Click += (s, e) => this.OnLogOutClick();
            view.FindViewById(AResource.Id.GridMenu_Checklist).Click += (s, e) => this.OnChecklistRequest();
            // The company tile asks for confirmation directly, skipping the choice dialog.
            this.companylogOutView.Click += (s, e) => this.OnCompanyLogOffRequest();
            this.quitView.Click += (s, e) => this.OnApplicationQuitRequest();

            return view;
        }

        /// <summary>
        /// OnCreateOptions menu.
        /// </summary>
        /// <param name="menu">Menu to append.</param>
        /// <param name="inflater">Menu inflater.</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(AResource.Menu.GridMenu, menu);

            base.OnCreateOptionsMenu(menu, inflater);

            // The visibility update runs here because the base setters can fire before the view
            // exists. At this point the view is created, so this.View is not null.
            this.OnAllowedOptionsChanged();
        }

        /// <summary>
        /// Options item is selected.
        /// </summary>
        /// <param name="item">Selected item.</param>
        /// <returns>True if supported.</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == AResource.Id.Menu_Refresh)
            {
                this.OnRefreshRequest();
                return true;
            }

            if (item.ItemId == AResource.Id.Menu_ConnectionGpsProblem)
            {
                this.OnOptionsRequest();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        // Protected Methods (1) 

        /// <summary>
        /// Create from allowed options.
        /// </summary>
        protected override void OnAllowedOptionsChanged()
        {
            // With checklists enabled, the checklist tile takes the company log-out tile's place.
            // Company log-out is then offered through the dialog in OnLogOutClick instead.
            if (this.AllowChecklist)
            {
                this.companylogOutView.Visibility = ViewStates.Gone;
                this.View.FindViewById(AResource.Id.GridMenu_Logout1).Visibility = ViewStates.Gone;
                this.View.FindViewById(AResource.Id.GridMenu_Logout2).Visibility = ViewStates.Visible;
                this.View.FindViewById(AResource.Id.GridMenu_Checklist).Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible, not Gone, keeps the empty slot so the grid does not shift when
                // company log-out is off.
                this.companylogOutView.Visibility = this.AllowCompanyLogoff ? ViewStates.Visible : ViewStates.Invisible;
                this.View.FindViewById(AResource.Id.GridMenu_Logout1).Visibility = ViewStates.Visible;
                this.View.FindViewById(AResource.Id.GridMenu_Logout2).Visibility = ViewStates.Gone;
                this.View.FindViewById(AResource.Id.GridMenu_Checklist).Visibility = ViewStates.Gone;
            }
        }

        // Private Methods (3) 

        /// <summary>
        /// On log-out button.
        /// </summary>
        private void OnLogOutClick()
        {
            // Gone means the checklist layout has hidden the company tile. If company log-out is
            // allowed, the dialog offers both kinds of log-out. Otherwise the normal log-out
            // confirmation is shown straight away.
            if (this.AllowCompanyLogoff && this.companylogOutView.Visibility == ViewStates.Gone)
            {
                this.logOutDialogFragment.Show(this.FragmentManager, LogOutDialogFragment.LogOutDialogFragmentTag);
            }
            else
            {
                this.OnLogOffRequest();
            }
        }

        #endregion Methods 
    }
}
