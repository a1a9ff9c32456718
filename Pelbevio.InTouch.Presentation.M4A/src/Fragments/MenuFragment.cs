namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using Android.OS;
    using Android.Views;

    using Menu = Common.Resource.Menu;

    using Id = Common.Resource.Id;

    /// <summary>
    /// The menu fragment.
    /// </summary>
    public class MenuFragment : MenuFragmentBase
    {
        #region Fields (1) 

        /// <summary>
        /// The edit group visibility flag.
        /// </summary>
        private bool menuGroupEditVisible;

        #endregion Fields 
        #region Properties (1) 

        /// <summary>
        /// Gets or sets the activity specific menu identifier.
        /// </summary>
        public int ActivityMenuId
        {
            get;
            set;
        }

        #endregion Properties 

        #region Methods (7) 

        // Public Methods (4) 

        /// <summary>
        /// Fragment is created.
        /// </summary>
        /// <param name="savedInstanceState">Bundled saved state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Retain the fragment
            this.SetHasOptionsMenu(true);
            // Retaining the instance keeps menuGroupEditVisible and ActivityMenuId across
            // configuration changes such as rotation, so edit mode survives.
            this.RetainInstance = true;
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
            // The fragment has no view. It only contributes the main options menu.
            return null;
        }

        /// <summary>
        /// OnCreateOptions menu.
        /// </summary>
        /// <param name="menu">Menu to append.</param>
        /// <param name="inflater">Menu inflater.</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Menu.MainMenu, menu);
            // The base call must follow the inflate, because it looks up the driving period and
            // problem items in the menu just inflated.
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Options menu is to be constructed.
        /// </summary>
        /// <param name="menu">Menu to be filled.</param>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            // Standard and edit groups are mutually exclusive: exactly one is visible at a time.
            menu.SetGroupVisible(Id.MenuGroup_Standard, !this.menuGroupEditVisible);
            menu.SetGroupVisible(Id.MenuGroup_Edit, this.menuGroupEditVisible);

            if (!this.menuGroupEditVisible)
            {
                // FindItem results are used without null checks, so MainMenu must contain each of
                // these ids.
                menu.FindItem(Id.Menu_Edit).SetVisible(this.AllowEdit && this.ShowEdit);
                menu.FindItem(Id.Menu_Checklists).SetVisible(this.AllowChecklist);
                menu.FindItem(Id.Menu_CompanyLogout).SetVisible(this.AllowCompanyLogoff);
                menu.FindItem(Id.Menu_ApplicationQuit).SetVisible(this.AllowApplicationExit);
                menu.FindItem(Id.Menu_DrivingPeriod).SetVisible(!this.HideDrivingPeriods);

                // Zero means no current activity entry. Otherwise the entry for the screen already
                // open is hidden, so it cannot be opened again.
                if (this.ActivityMenuId != 0)
                {
                    menu.FindItem(this.ActivityMenuId).SetVisible(false);
                }
            }
        }

        /// <summary>
        /// Options item is selected.
        /// </summary>
        /// <param name="item">Selected item.</param>
        /// <returns>True if supported.</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Id.Menu_Tours)
            {
                this.OnTourRequest();
                return true;
            }

            if (item.ItemId == Id.Menu_Messages)
            {
                this.OnMessageRequest();
                return true;
            }

            if (item.ItemId == Id.Menu_Checklists)
            {
                this.OnChecklistRequest();
                return true;
            }

            // The problem item leads to the options screen, the same as the options entry.
            if (item.ItemId == Id.Menu_Options || item.ItemId == Id.Menu_ConnectionGpsProblem)
            {
                this.OnOptionsRequest();
                return true;
            }

            if (item.ItemId == Id.Menu_Refresh)
            {
                this.OnRefreshRequest();
                return true;
            }

            if (item.ItemId == Id.Menu_Logout)
            {
                this.OnLogOffRequest();
                return true;
            }

            if (item.ItemId == Id.Menu_CompanyLogout)
            {
                this.OnCompanyLogOffRequest();
                return true;
            }

            if (item.ItemId == Id.Menu_ApplicationQuit)
            {
                this.OnApplicationQuitRequest();
                return true;
            }

            if (item.ItemId == Id.Menu_Edit)
            {
                this.OnEditRequest();
                return true;
            }

            if (item.ItemId == Id.MenuEdit_Accept)
            {
                this.OnEditAcceptRequest();
                return true;
            }

            if (item.ItemId == Id.MenuEdit_Cancel)
            {
                this.OnEditCancelRequest();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        // Protected Methods (2) 

        /// <summary>
        /// Create from allowed options.
        /// </summary>
        protected override void OnAllowedOptionsChanged()
        {
            // This screen's options live only in the action bar, so a menu rebuild is enough.
            // OnPrepareOptionsMenu then reads the new flags.
            this.Activity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Set the edit group visibility.
        /// </summary>
        /// <param name="visibility">Edit group visibility.</param>
        protected override void SetEditGroupVisibility(bool visibility)
        {
            // The flag is stored before invalidating, so the rebuild triggered next already sees
            // the new group.
            this.menuGroupEditVisible = visibility;
            this.Activity.InvalidateOptionsMenu();
        }

        #endregion Methods 
    }
}
