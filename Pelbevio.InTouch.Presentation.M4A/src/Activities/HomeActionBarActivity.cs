using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Pelbevio.InTouch.Presentation.M4A;
using Pelbevio.InTouch.Presentation.Common;
using System;
using Android;
using Android.Content.Res;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// Action bar that uses Home button as up.
    /// </summary>
    public class HomeActionBarActivity : MessageBoxActivity
    {
        /// <summary>
        /// Gets a value indicating whether the Home button is used as up.
        /// </summary>
        protected virtual bool HomeButtonAsUp
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Invoke on item select.
        /// </summary>
        /// <param name="item">Selected item.</param>
        /// <returns>True if event was handled.</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // When true, Home returns to the grid menu and ClearTop drops the activities above
                // it; the default false makes Home act as Back.
                if (HomeButtonAsUp == true)
                {
                    var intent = new Intent(this.ApplicationContext, typeof(GridMenuActivity));
                    intent.SetFlags(ActivityFlags.ClearTop);
                    this.StartActivity(intent);
                }
                else
                {
                    this.OnBackPressed();
                }

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Create view.
        /// </summary>
        /// <param name="savedInstanceState">Instance to resume.</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The up arrow is always shown; OnOptionsItemSelected decides what it does.
            this.ActionBar.SetDisplayHomeAsUpEnabled(true);
        }
    }
}
