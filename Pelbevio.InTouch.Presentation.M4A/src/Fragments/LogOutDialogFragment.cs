namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.OS;

    using AResource = Common.Resource;

    /// <summary>
    /// Dialog fragment for choosing the kind of log-out.
    /// </summary>
    public class LogOutDialogFragment : Android.App.DialogFragment
    {
        #region Constants (1) 

        /// <summary>
        /// The log out dialog fragment tag.
        /// </summary>
        public const string LogOutDialogFragmentTag = "LogOutDialogFragmentTag";

        #endregion Constants 
        #region Events (2) 

        /// <summary>
        /// The company log out request.
        /// </summary>
        public event EventHandler CompanyLogOutRequest;

        /// <summary>
        /// Occurs when [log out request].
        /// </summary>
        public event EventHandler LogOutRequest;

        #endregion Events 
        #region Methods (2) 

        // Public Methods (1) 

        /// <summary>
        /// Creates the dialog.
        /// </summary>
        /// <param name="savedInstanceState"> The saved constance state.</param>
        /// <returns>
        /// The <see cref="Dialog"/>.
        /// </returns>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            string logOut = this.Resources.GetString(AResource.String.Menu_Logout);
            string companyLogOut = this.Resources.GetString(AResource.String.Menu_CompanyLogout);
            string logOutMenuTitle = this.Resources.GetString(AResource.String.Menu_LogOutMenuTitle);
            // The item order fixes the indices that LogOutDialogItemClicked switches on: 0 is
            // log-out and 1 is company log-out.
            return
                new AlertDialog.Builder(this.Activity, PreferenceManager.Instance.AlertTheme).SetTitle(logOutMenuTitle).SetItems(
                    new [] { logOut, companyLogOut }, this.LogOutDialogItemClicked).Create();
        }

        // Private Methods (1) 

        /// <summary>
        /// Logs out dialog item clicked.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event args.</param>
        private void LogOutDialogItemClicked(object sender, DialogClickEventArgs e)
        {
            switch (e.Which)
            {
                // Index 0 matches logOut in the array built by OnCreateDialog. Reordering that
                // array means changing these cases too.
                case 0:
                    if (this.LogOutRequest != null)
                    {
                        this.LogOutRequest(this, EventArgs.Empty);
                    }

                    break;

                case 1:
                    if (this.CompanyLogOutRequest != null)
                    {
                        this.CompanyLogOutRequest(this, EventArgs.Empty);
                    }

                    break;

                default:
                    break;
            }

            // The dialog is dismissed for every index, including ones without a handler, so it
            // never stays open after a choice.
            this.Dismiss();
        }

        #endregion Methods 
    }
}
