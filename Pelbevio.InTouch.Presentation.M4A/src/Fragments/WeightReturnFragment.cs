using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Activities;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    /// <summary>
    /// Fragment for the <code>Activities.WeightReturnActivity</code> activity.
    /// </summary>
    public class WeightReturnFragment : Fragment, IWeightReturnInteraction
    {
        /// <summary>
        /// title text
        /// </summary>
        string titleText;

        /// <summary>
        /// description text
        /// </summary>
        string descriptionText;

        /// <summary>
        /// Event is called when weight is returned
        /// </summary>
        public event EventHandler<ValueEventArgs<decimal>> ReturnValue;

        /// <summary>
        /// A value to use as current value if undefined
        /// </summary>
        public decimal? CurrentValue { get; set; }

        /// <summary>
        /// Show weight return dialog
        /// </summary>
        public void Show()
        {
            // Extras are read back by WeightReturnActivity under these exact keys; renaming one
            // side alone silently drops the value.
            var intent = new Intent(Activity, typeof(WeightReturnActivity));
            intent.PutExtra("TitleText", titleText);
            intent.PutExtra("DescriptionText", descriptionText);
            // An unset CurrentValue is sent as an empty string rather than omitted, so the
            // receiver always finds the key present.
            intent.PutExtra("CurrentValue", CurrentValue.HasValue ? CurrentValue.ToString() : string.Empty);

            // Request code 0 is not checked in OnActivityResult, so any result delivered to this
            // fragment raises ReturnValue.
            StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// Only stores the texts; they take effect on the next Show, not on an already open dialog.
        /// </summary>
        public void SetDisplayText(string titleText, string valueDescriptionText)
        {
            this.titleText = titleText;
            this.descriptionText = valueDescriptionText;
        }

        /// <summary>
        /// Return on view created in xml
        /// </summary>
        /// <param name="inflater">
        /// Layout inflater
        /// </param>
        /// <param name="container">
        /// The containing view group
        /// </param>
        /// <param name="savedInstanceState">
        /// Saved bundle instance containing graphical elements and/or data
        /// </param>
        /// <returns>
        /// The <see cref="View"/>.
        /// </returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Returning null makes this a headless fragment: it exists only to start the activity
            // and receive its result.
            return null;
        }

        /// <summary>
        /// Method started on activity is stoped. 
        /// </summary>
        /// <param name="requestCode">
        /// Calling code
        /// </param>
        /// <param name="resultCode">
        /// Reusult code
        /// </param>
        /// <param name="data">
        /// Data on stop
        /// </param>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // -1 is the value reported when the dialog is cancelled or closed without OK, so
            // listeners must treat it as "no weight".
            decimal weight = -1;

            // d.h. WeightReturnActivity wurde beendet durch OK
            if (resultCode == Result.Ok)
            {
                // The weight travels as a float, so the decimal seen by listeners carries float
                // precision; a missing extra also yields -1.
                float temp = data.GetFloatExtra("Weight", -1);
                weight = (decimal)temp;
            }

            // ReturnValue is raised for every result, OK or not; the weight value is the only way
            // to tell them apart.
            if (ReturnValue != null)
            {
                ReturnValue(this, new ValueEventArgs<decimal>(weight));
            }
        }
    }
}
