/*
 * Hosts a station's detail screen by filling the StationDetails layout with six fragments, each
 * tagged with the full name of the interaction contract it serves. OnCreate adds only the
 * fragments the fragment manager does not already hold, so fragments restored after recreation are
 * reused rather than duplicated. All additions go into one transaction that is begun on first need
 * and committed once at the end. The Home button skips the back stack and returns to the stations
 * list with the original parameter bundle.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Presentation.M4A.Fragments;
using Pelbevio.Mobile.Forms.M4A;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
  [Activity(Label = "@string/StationDetails_Label", WindowSoftInputMode = SoftInput.AdjustPan)]
  [ServiceBind(typeof(InTouchService))]
  [Presenter(typeof(Business.M4A.Presenters.M4AStationDetailsPresenter))]
  public class StationDetailsActivity : MenuActionBarActivity
  {
    /// <summary>
    /// Assigned only when OnCreate creates the problem-selection fragment itself; if the manager
    /// already held one, this stays null and context-menu closes are not forwarded.
    /// </summary>
    private ProblemSelectionFragment problemSelectionFragment;

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      if (item.ItemId == Android.Resource.Id.Home)
      {
        // We want leave the Activity even in 2 Pane mode - because in 2 Pane mode the activity should not be displayed.
        // So we go back immediately to StationsActivity no matter which mode
        var intent = new Intent(this, typeof(StationsActivity));
        // ClearTop finishes every activity above an existing StationsActivity in the task,
        // including this one, and brings that instance forward instead of stacking a new one.
        intent.AddFlags(ActivityFlags.ClearTop);
        // Hands the stations list the same parameter bundle this activity was started with, under
        // the same key; if none was passed, the extra is null.
        intent.PutExtra("pelbevio.mobile.M4A.PARAM", this.Intent.GetBundleExtra("pelbevio.mobile.M4A.PARAM"));
        StartActivity(intent);
        return true;
      }

      return base.OnOptionsItemSelected(item);
    }

    public override void OnContextMenuClosed(IMenu menu)
    {
      base.OnContextMenuClosed(menu);
      if (problemSelectionFragment != null)
      {
        problemSelectionFragment.OnContextMenuClosed(menu);
      }
    }

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      SetContentView(Resource.Layout.StationDetails);

      // Stays null when all six fragments are already present, and then nothing is committed at
      // the end.
      FragmentTransaction transaction = null;
      if (FragmentManager.FindFragmentById(Resource.Id.StationDetailsFragment) == null)
      {
        transaction = FragmentManager.BeginTransaction();
        transaction.Add(
          Resource.Id.StationDetailsFragment,
          new StationDetailsFragment(true),
          (typeof(Contracts.Presentation.IStationDetailInteraction)).FullName);
      }

      if (FragmentManager.FindFragmentById(Resource.Id.ProblemSelectionFragment) == null)
      {
        problemSelectionFragment = new ProblemSelectionFragment();
        if (transaction == null)
        {
          transaction = FragmentManager.BeginTransaction();
        }

        transaction.Add(
          Resource.Id.ProblemSelectionFragment,
          problemSelectionFragment,
          (typeof(Contracts.Presentation.IProblemSelectionInteraction)).FullName);
      }

      // The dialog fragments have no container view, so they are looked up and added by tag rather
      // than by id.
      if (FragmentManager.FindFragmentByTag((typeof(Contracts.Presentation.IDialogInteraction)).FullName) == null)
      {
        if (transaction == null)
        {
          transaction = FragmentManager.BeginTransaction();
        }

        transaction.Add(new Fragments.DialogFragment(), (typeof(Contracts.Presentation.IDialogInteraction)).FullName);
      }

      if (FragmentManager.FindFragmentById(Resource.Id.WeightReturnFragment) == null)
      {
        if (transaction == null)
        {
          transaction = FragmentManager.BeginTransaction();
        }

        transaction.Add(
          Resource.Id.WeightReturnFragment,
          new WeightReturnFragment(),
          (typeof(Contracts.Presentation.IWeightReturnInteraction)).FullName);
      }

      if (FragmentManager.FindFragmentByTag((typeof(Contracts.Presentation.IFunctionsDialogInteraction)).FullName) == null)
      {
        if (transaction == null)
        {
          transaction = FragmentManager.BeginTransaction();
        }

        transaction.Add(new FunctionsDialogInteractionFragment(), (typeof(Contracts.Presentation.IFunctionsDialogInteraction)).FullName);
      }

      if (FragmentManager.FindFragmentById(Resource.Id.SwapNumberFragment) == null)
      {
        if (transaction == null)
        {
          transaction = FragmentManager.BeginTransaction();
        }

        transaction.Add(
          Resource.Id.SwapNumberFragment,
          new SwapNumberFragment(),
          (typeof(Contracts.Presentation.ISwapNumberInteraction)).FullName);
      }

      // A single commit applies every addition together.
      if (transaction != null)
      {
        transaction.Commit();
      }
    }
  }
}
