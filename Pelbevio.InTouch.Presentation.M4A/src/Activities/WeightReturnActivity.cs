using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// Asks for a weight (layout WeightReturn). Reads the extras WeightReturnFragment sends and returns the
    /// entered value as the float extra "Weight" with OK; back cancels.
    /// </summary>
    [Activity(Label = "@string/Functions_Weight")]
    public class WeightReturnActivity : Activity
    {
        private EditText editValue;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetTheme(PreferenceManager.Instance.CurrentTheme);
            SetContentView(Resource.Layout.WeightReturn);
            FindViewById<TextView>(Resource.Id.WeightReturn_labelTitle).Text = Intent.GetStringExtra("TitleText");
            FindViewById<TextView>(Resource.Id.WeightReturn_labelDescription).Text = Intent.GetStringExtra("DescriptionText");
            editValue = FindViewById<EditText>(Resource.Id.WeightReturn_editValue);
            editValue.Text = Intent.GetStringExtra("CurrentValue");
            FindViewById<Button>(Resource.Id.WeightReturn_OK).Click += (s, e) => OkClick();
            FindViewById<Button>(Resource.Id.WeightReturn_Back).Click += (s, e) => OnBackPressed();
        }

        public override void OnBackPressed()
        {
            SetResult(Result.Canceled, new Intent());
            Finish();
        }

        private void OkClick()
        {
            // The fragment sends the current value in the current culture (decimal.ToString()).
            if (!float.TryParse(editValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out var weight))
                return;

            SetResult(Result.Ok, new Intent().PutExtra("Weight", weight));
            Finish();
        }
    }
}
