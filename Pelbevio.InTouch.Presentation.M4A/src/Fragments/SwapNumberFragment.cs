/*
 * Starts the swap-number activity, handing over the configuration's fields as extras, and turns
 * the activity's result into a SwapNumberResult raised through ReturnValue. The configuration is
 * kept from Show so its StationStatus can go back into the result.
 */
using System;
using Android.App;
using Android.Content;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Activities;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    /// <summary>
    /// Fragment for the <code>Activities.SwapNumberActivity</code> activity: passes the configuration as the
    /// extras the activity reads and raises ReturnValue with what it returns.
    /// </summary>
    public class SwapNumberFragment : Fragment, ISwapNumberInteraction
    {
        /// <summary>
        /// Set by Show and read in OnActivityResult. It is null if a result arrives before any
        /// Show.
        /// </summary>
        private SwapNumberConfig configuration;

        public event EventHandler<ValueEventArgs<SwapNumberResult>> ReturnValue;

        public void Show(SwapNumberConfig configuration)
        {
            this.configuration = configuration;
            var intent = new Intent(Activity, typeof(SwapNumberActivity));
            intent.PutExtra("NameOnDevice1", configuration.NameOnDevice1);
            intent.PutExtra("NameOnDevice2", configuration.NameOnDevice2);
            intent.PutExtra("SwapNumberVisible1", configuration.SwapNumberVisible1);
            intent.PutExtra("SwapNumberVisible2", configuration.SwapNumberVisible2);
            intent.PutExtra("FieldRequired1", configuration.FieldRequired1);
            intent.PutExtra("FieldRequired2", configuration.FieldRequired2);
            intent.PutExtra("FormMustBeCompleted", configuration.FormMustBeCompleted);
            // The request code is 0, and OnActivityResult does not check it, so every activity
            // result delivered to this fragment raises ReturnValue.
            StartActivityForResult(intent, 0);
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only Result.Ok counts as success. When there is no data, such as a cancel with no
            // intent, both swap values are null.
            var result = new SwapNumberResult
            {
                Success = resultCode == Result.Ok,
                SwapNumberValue1 = data?.GetStringExtra("SwapValue1"),
                SwapNumberValue2 = data?.GetStringExtra("SwapValue2"),
                StationStatus = configuration?.StationStatus ?? default,
            };
            ReturnValue?.Invoke(this, new ValueEventArgs<SwapNumberResult>(result));
        }
    }
}
