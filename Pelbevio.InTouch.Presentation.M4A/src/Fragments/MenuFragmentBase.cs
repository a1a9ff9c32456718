namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using System;

    using Android.App;
    using Android.Views;

    using Pelbevio.InTouch.Contracts;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.Contracts.Presentation;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.InTouch.Presentation.Common;
    using Pelbevio.InTouch.Presentation.M4A.ActionProviders;

    using AResource = Common.Resource;

    /// <summary>
    /// The wrapper mneu fragment base.
    /// </summary>
    public abstract class MenuFragmentBase : Fragment, IMenuInteraction
    {
        #region Fields (10) 

        /// <summary>
        /// The driving period action provider.
        /// </summary>
        private DrivingPeriodActionProvider drivingPeriodActionProvider;

        /// <summary>
        /// The allowe dapplication exit.
        /// </summary>
        private bool allowApplicationExit;

        /// <summary>
        /// The allowed company log-out.
        /// </summary>
        private bool allowCompanyLogoff;

        /// <summary>
        /// The action bar driving state.
        /// </summary>
        private DrivingState drivingState;

        /// <summary>
        /// The time stamp.
        /// </summary>
        private DateTime? timestamp;

        /// <summary>
        /// The hide driving periods flag.
        /// </summary>
        private bool hideDrivingPeriods;

        /// <summary>
        /// The flag of the communication problem.
        /// </summary>
        bool comunicationProblem;

        /// <summary>
        /// The flag of the GPS problem.
        /// </summary>
        bool gpsProblem;

        /// <summary>
        /// The alert dialog.
        /// </summary>
        private AlertDialog alertDialog;

        /// <summary>
        /// The allow checklist flag.
        /// </summary>
        private bool allowChecklist;

        /// <summary>
        /// The allow edit flag.
        /// </summary>
        private bool allowEdit;

        #endregion Fields 
        #region Properties (8) 

        /// <summary>
        /// Gets or sets a value indicating whether allow the application exit.
        /// </summary>
        /// <value>
        /// True if application exit is allowed.
        /// </value>
        public bool AllowApplicationExit
        {
            get
            {
                return this.allowApplicationExit;
            }

            set
            {
                if (this.allowApplicationExit != value)
                {
                    this.allowApplicationExit = value;
                    this.OnAllowedOptionsChanged();
                }
            }
        }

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
                if (this.comunicationProblem != value)
                {
                    this.comunicationProblem = value;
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
                    this.Activity.InvalidateOptionsMenu();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating wether the driving periods are hidden.
        /// </summary>
        public bool HideDrivingPeriods
        {
            get
            {
                return this.hideDrivingPeriods;
            }

            set
            {
                if (this.hideDrivingPeriods != value)
                {
                    this.hideDrivingPeriods = value;

                    // Without a provider the menu has not been built yet. The new value is then
                    // picked up when it is first built.
                    if (this.drivingPeriodActionProvider != null)
                    {
                        this.Activity.InvalidateOptionsMenu();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating wether allow the checklist.
        /// </summary>
        public bool AllowChecklist
        {
            get
            {
                return this.allowChecklist;
            }

            // This setter has no change check, so every assignment triggers
            // OnAllowedOptionsChanged, even with the same value.
            set
            {
                this.allowChecklist = value;
                this.OnAllowedOptionsChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether allow the company log-off.
        /// </summary>
        public bool AllowCompanyLogoff
        {
            get
            {
                return this.allowCompanyLogoff;
            }

            set
            {
                if (this.allowCompanyLogoff != value)
                {
                    this.allowCompanyLogoff = value;
                    this.OnAllowedOptionsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether allow edit.
        /// </summary>
        public bool AllowEdit
        {
            get
            {
                return this.allowEdit;
            }

            // Setting AllowEdit always leaves edit mode, even if the value is unchanged.
            set
            {
                this.allowEdit = value;
                this.SetEditGroupVisibility(false);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show the edit button.
        /// </summary>
        public bool ShowEdit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the NewMessageCount property value.
        /// </summary>
        public int NewMessageCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the NewTourCount property value.
        /// </summary>
        public int NewTourCount
        {
            get;
            set;
        }
        #endregion Properties 

        #region Events (12) 

        /// <summary>
        /// Event to signalize the cancelation of the edit.
        /// </summary>
        public event EventHandler EditCancelRequest;

        /// <summary>
        /// Event to signalize the acceptation of the edit.
        /// </summary>
        public event EventHandler EditAcceptRequest;

        /// <summary>
        /// Event to signalize the edit request.
        /// </summary>
        public event EventHandler EditRequest;

        /// <summary>
        /// Occurs when [application quit request].
        /// </summary>
        public event EventHandler ApplicationQuitRequest;

        /// <summary>
        /// Event to notify the tour request.
        /// </summary>
        public event EventHandler TourRequest;

        /// <summary>
        /// Event to notify the message request.
        /// </summary>
        public event EventHandler MessageRequest;

        /// <summary>
        /// Event to notify the driving state change.
        /// </summary>
        public event EventHandler<DrivingStateEventArgs> DrivingStateChangeRequest
        {
            // Subscribing throws, so callers must not attach to this event on menu fragments.
            add
            {
                throw new NotSupportedException();
            }

            remove
            {
            }
        }

        /// <summary>
        /// Event to notify the change to the options fragment.
        /// </summary>
        public event EventHandler OptionsRequest;

        /// <summary>
        /// Refresh has been requested.
        /// </summary>
        public event EventHandler RefreshRequest;

        /// <summary>
        /// Log-off has been requested.
        /// </summary>
        public event EventHandler LogOffRequest;

        /// <summary>
        /// Company log-off has been requested.
        /// </summary>
        public event EventHandler CompanyLogOffRequest;

        /// <summary>
        /// Checklist view has been requested.
        /// </summary>
        public event EventHandler ChecklistsRequest;

        /// <summary>
        /// Station based activity request.
        /// </summary>
        /// <remarks>The event will never be called but has to be there because interface implementation.</remarks>
        public event EventHandler<StationEventArgs> StationClick
        {
            // Subscribing throws. Removing is a no-op, so unsubscribing is harmless.
            add
            {
                throw new NotSupportedException();
            }

            remove
            {
            }
        }

        /// <summary>
        /// Driving state has been directly set by the driver.
        /// </summary>
        public event EventHandler<DrivingStateEventArgs> DirectDrivingStateSet;
        #endregion Events 

        #region Methods (11) 

        // Public Methods (7) 

        /// <summary>
        /// OnCreateOptions menu.
        /// </summary>
        /// <param name="menu">Menu to append.</param>
        /// <param name="inflater">Menu inflater.</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (menu != null)
            {
                // The handler is detached from the old provider before the menu is rebuilt.
                // Otherwise each rebuild would leave an old provider still raising
                // DirectDrivingStateSet.
                if (this.drivingPeriodActionProvider != null)
                {
                    this.drivingPeriodActionProvider.DrivingStateChanged -= this.ActionBarDrivingStateChanged;
                }

                IMenuItem drivingStateItem = menu.FindItem(AResource.Id.Menu_DrivingPeriod);
                if (drivingStateItem != null)
                {
                    drivingStateItem.SetVisible(!this.HideDrivingPeriods);

                    // The cast throws if the item's action provider is of another type. A null
                    // provider is allowed and skips the wiring.
                    this.drivingPeriodActionProvider = (DrivingPeriodActionProvider)drivingStateItem.ActionProvider;
                    if (this.drivingPeriodActionProvider != null)
                    {
                        // The cached state is pushed first, so a freshly inflated provider shows
                        // the last state before it starts raising events.
                        if (this.timestamp != null)
                        {
                            this.drivingPeriodActionProvider.SetDrivingState(this.drivingState, this.timestamp.Value);
                        }

                        this.drivingPeriodActionProvider.DrivingStateChanged += this.ActionBarDrivingStateChanged;
                    }
                }

                IMenuItem optionItem = menu.FindItem(AResource.Id.Menu_ConnectionGpsProblem);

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

                if ((optionItem != null) && !this.ComunicationProblem && !this.GpsProblem)
                {
                    optionItem.SetVisible(false);
                }

                // Connection problems outrank GPS problems for the action bar colour, the same as
                // in GpsConnectionMenuFragment.
                if (this.ComunicationProblem)
                {
                    this.Activity.ActionBar.SetBackgroundDrawable(Android.App.Application.Context.Resources.GetDrawable(AResource.Drawable.Actionbar_OfflineColor));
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
        }

        /// <summary>
        /// Set the driving state to be visualized.
        /// </summary>
        /// <param name="state">Driving state.</param>
        /// <param name="stamp">Timestamp of the state change</param>
        public void SetDrivingState(DrivingState state, DateTime stamp)
        {
            this.drivingState = state;
            this.timestamp = stamp;

            // If no provider exists yet, the value stays cached and is applied in
            // OnCreateOptionsMenu.
            if (this.drivingPeriodActionProvider != null)
            {
                this.drivingPeriodActionProvider.SetDrivingState(state, stamp);
            }
        }

        // Protected Methods (9) 

        /// <summary>
        /// Edit request has been received.
        /// </summary>
        protected void OnEditRequest()
        {
            if (this.EditRequest != null)
            {
                this.EditRequest(this, EventArgs.Empty);
            }

            // The event is raised before switching the menu, so subscribers see the request while
            // the standard group is still shown.
            this.SetEditGroupVisibility(true);
        }

        /// <summary>
        /// Edit is accepted.
        /// </summary>
        protected void OnEditAcceptRequest()
        {
            if (this.EditAcceptRequest != null)
            {
                this.EditAcceptRequest(this, EventArgs.Empty);
            }

            this.SetEditGroupVisibility(false);
        }

        /// <summary>
        /// Edit is cancelled.
        /// </summary>
        protected void OnEditCancelRequest()
        {
            if (this.EditCancelRequest != null)
            {
                this.EditCancelRequest(this, EventArgs.Empty);
            }

            this.SetEditGroupVisibility(false);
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

        /// <summary>
        /// Generate the tour request.
        /// </summary>
        protected virtual void OnTourRequest()
        {
            if (this.TourRequest != null)
            {
                this.TourRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Generate the message request.
        /// </summary>
        protected virtual void OnMessageRequest()
        {
            if (this.MessageRequest != null)
            {
                this.MessageRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Generate the refresh request.
        /// </summary>
        protected virtual void OnRefreshRequest()
        {
            if (this.RefreshRequest != null)
            {
                this.RefreshRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Generate the log out request.
        /// </summary>
        protected virtual void OnLogOffRequest()
        {
            // The reference is kept so the confirm handler can dismiss this dialog. A second
            // request before closing replaces the reference, and only the newest dialog is then
            // dismissed by the handlers.
            this.alertDialog = new AlertDialog.Builder(this.Activity, PreferenceManager.Instance.AlertTheme).SetMessage(AResource.String.Menu_DriverLogoutConfimation).SetCancelable(true).SetNegativeButton(AResource.String.Dialog_Cancel, this.CancelAlertDialog).SetPositiveButton(AResource.String.Dialog_Ok, this.LogoutConfirmationClicked).Show();
        }

        /// <summary>
        /// Checklist view has been requested.
        /// </summary>
        protected virtual void OnChecklistRequest()
        {
            if (this.ChecklistsRequest != null)
            {
                this.ChecklistsRequest(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Generate the log out request.
        /// </summary>
        protected virtual void OnCompanyLogOffRequest()
        {
            this.alertDialog = new AlertDialog.Builder(this.Activity, PreferenceManager.Instance.AlertTheme).SetMessage(AResource.String.Menu_CompanyLogoutConfimation).SetCancelable(true).SetNegativeButton(AResource.String.Dialog_Cancel, this.CancelAlertDialog).SetPositiveButton(AResource.String.Dialog_Ok, this.CompanyConfirmationClicked).Show();
        }

        /// <summary>
        /// Generate the application quit request.
        /// </summary>
        protected virtual void OnApplicationQuitRequest()
        {
            this.alertDialog = new AlertDialog.Builder(this.Activity, PreferenceManager.Instance.AlertTheme).SetMessage(AResource.String.Menu_ApplicationQuitConfimation).SetCancelable(true).SetNegativeButton(AResource.String.Dialog_Cancel, this.CancelAlertDialog).SetPositiveButton(AResource.String.Dialog_Ok, this.ApplicationQuitConfirmationClicked).Show();
        }

        /// <summary>
        /// Create from allowed options.
        /// </summary>
        protected abstract void OnAllowedOptionsChanged();

        /// <summary>
        /// Set the edit group visibility.
        /// </summary>
        /// <param name="visibility">Edit group visibility.</param>
        protected virtual void SetEditGroupVisibility(bool visibility)
        {
        }

        // Private Methods (4) 

        /// <summary>
        /// Raise the application quit request.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ApplicationQuitConfirmationClicked(object sender, EventArgs e)
        {
            if (this.ApplicationQuitRequest != null)
            {
                this.ApplicationQuitRequest(this, EventArgs.Empty);
            }

            // The request is raised before the dialog is dismissed.
            this.CancelAlertDialog(sender, e);
        }

        /// <summary>
        /// Raise the company log-off request.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void CompanyConfirmationClicked(object sender, EventArgs e)
        {
            if (this.CompanyLogOffRequest != null)
            {
                this.CompanyLogOffRequest(this, EventArgs.Empty);
            }

            this.CancelAlertDialog(sender, e);
        }

        /// <summary>
        /// Raise the log-off request.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void LogoutConfirmationClicked(object sender, EventArgs e)
        {
            if (this.LogOffRequest != null)
            {
                this.LogOffRequest(this, EventArgs.Empty);
            }

            this.CancelAlertDialog(sender, e);
        }

        /// <summary>
        /// Drving state has been changed.
        /// </summary>
        /// <param name="sender">Property.</param>
        /// <param name="e">Event args.</param>
        private void ActionBarDrivingStateChanged(object sender, DrivingStateEventArgs e)
        {
            if (this.DirectDrivingStateSet != null)
            {
                this.DirectDrivingStateSet(this, e);
            }
        }

        /// <summary>
        /// Cancel the alert dialog.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void CancelAlertDialog(object sender, EventArgs e)
        {
            if (this.alertDialog != null)
            {
                this.alertDialog.Dismiss();
                // Clearing the field makes a repeated dismiss a no-op.
                this.alertDialog = null;
            }
        }

        #endregion Methods 
    }
}
