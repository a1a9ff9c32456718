/*
 * Collects up to two swap numbers in a form configured by intent extras. The extras set each
 * field's visibility and label, which fields are required, and whether the back button reads Back
 * or Skip. OK checks that each visible required field is filled and marks every empty one with an
 * error; otherwise it returns both texts with Result.Ok. Back, from the button or the system key,
 * returns Result.Canceled with an empty intent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
  [Activity(Label = "@string/SwapNumber_Label", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
  [ServiceBind(typeof(InTouchService))]
  public class SwapNumberActivity : GpsConnectionActionBarActivity
  {
    private EditText editSwapNumber1;
    private EditText editSwapNumber2;

    private bool fieldRequired1;
    private bool fieldRequired2;

    /// <summary>
    /// When Button Back is pressed - only set result Cancelled
    /// </summary>
    public override void OnBackPressed()
    {
      var intentBack = new Intent();
      SetResult(Result.Canceled, intentBack);
      Finish();
    }

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      // The theme is set before SetContentView, so the layout inflates with the preferred theme.
      SetTheme(PreferenceManager.Instance.CurrentTheme);
      SetContentView(Resource.Layout.SwapNumber);

      // A missing extra reads as false, which hides the field and its title.
      ViewStates swapNumberVisible1 = Intent.GetBooleanExtra("SwapNumberVisible1", false) ? ViewStates.Visible : ViewStates.Gone;
      ViewStates swapNumberVisible2 = Intent.GetBooleanExtra("SwapNumberVisible2", false) ? ViewStates.Visible : ViewStates.Gone;

      fieldRequired1 = Intent.GetBooleanExtra("FieldRequired1", false);
      fieldRequired2 = Intent.GetBooleanExtra("FieldRequired2", false);

      TextView tvSwapNumber1 = FindViewById<TextView>(Resource.Id.SwapNumber1_Title);
      tvSwapNumber1.Text = Intent.GetStringExtra("NameOnDevice1");
      tvSwapNumber1.Visibility = swapNumberVisible1;
      TextView tvSwapNumber2 = FindViewById<TextView>(Resource.Id.SwapNumber2_Title);
      tvSwapNumber2.Text = Intent.GetStringExtra("NameOnDevice2");
      tvSwapNumber2.Visibility = swapNumberVisible2;

      editSwapNumber1 = FindViewById<EditText>(Resource.Id.SwapNumber1_editValue);
      editSwapNumber1.Visibility = swapNumberVisible1;
      editSwapNumber2 = FindViewById<EditText>(Resource.Id.SwapNumber2_editValue);
      editSwapNumber2.Visibility = swapNumberVisible2;

      FindViewById<Button>(Resource.Id.SwapNumber_OK).Click += OkClick;

      Button buttonBack = FindViewById<Button>(Resource.Id.SwapNumber_Back);
      buttonBack.Click += ButtonBackOnClick;
      // FormMustBeCompleted picks the Back label, otherwise Skip; both run the same cancel path.
      buttonBack.Text = Intent.GetBooleanExtra("FormMustBeCompleted", false)
                          ? Resources.GetString(Resource.String.SwapNumber_Back)
                          : Resources.GetString(Resource.String.SwapNumber_Skip);
    }

    private void ButtonBackOnClick(object sender, System.EventArgs eventArgs)
    {
      this.OnBackPressed();
    }

    private void OkClick(object sender, System.EventArgs e)
    {
      // Both checks run before returning, so every empty required field shows its error at once.
      bool emptyValue = false;
      // Hidden fields never block submission, even when marked required.
      if (fieldRequired1 && editSwapNumber1.Visibility == ViewStates.Visible
        && string.IsNullOrEmpty(editSwapNumber1.Text))
      {
        editSwapNumber1.Error = Resources.GetString(Resource.String.SwapNumber_Obligatory);
        emptyValue = true;
      }

      if (fieldRequired2 && editSwapNumber2.Visibility == ViewStates.Visible
        && string.IsNullOrEmpty(editSwapNumber2.Text))
      {
        editSwapNumber2.Error = Resources.GetString(Resource.String.SwapNumber_Obligatory);
        emptyValue = true;
      }

      if (emptyValue)
      {
        return;
      }

      var intent = new Intent();
      // Both texts are returned as they are, including a hidden field's text.
      intent.PutExtra("SwapValue1", editSwapNumber1.Text);
      intent.PutExtra("SwapValue2", editSwapNumber2.Text);

      SetResult(Result.Ok, intent);
      this.Finish();
    }
  }
}
