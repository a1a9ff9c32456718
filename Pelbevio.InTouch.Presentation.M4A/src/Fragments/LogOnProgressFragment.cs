namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using Android.App;
    using Android.OS;
    using Android.Views;

    using AResource = Common.Resource;

    /// <summary>
    /// Logon progress fragment.
    /// </summary>
    public class LogOnProgressFragment : Fragment
    {
        #region Methods (1) 

        // Public Methods (1) 

        /// <summary>
        /// Content view is requested.
        /// </summary>
        /// <param name="inflater">Layout inflater.</param>
        /// <param name="container">Parent view group.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        /// <returns>Fragment content view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A null root means the layout parameters from the container are not applied to the
            // progress view.
            return inflater.Inflate(AResource.Layout.Progress, null);
        }

        #endregion Methods 
    }
}
