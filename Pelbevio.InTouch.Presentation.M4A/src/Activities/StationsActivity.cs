/*
 * Shows the tour's station list and, in landscape, a details pane beside it; in portrait the
 * details container is used only for a status panel. OnCreate picks the layout by orientation and
 * reuses or adds the list fragment. In the same transaction it adds, reuses, replaces or removes
 * the details fragment. The list's status-selection event swaps a freshly built status fragment
 * into the details container and back, and the status fragment's event passes the chosen status to
 * the list. GetSubInteraction maps each interaction contract to a fragment, attaching missing ones
 * synchronously so callers get a live fragment.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Presentation.M4A.Fragments;
using Pelbevio.Mobile.Forms.M4A;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
  [Activity(Label = "@string/StationList_Label")]
  [ServiceBind(typeof(InTouchService))]
  [Presenter(typeof(M4ATourDetailsPresenter))]
  public class StationsActivity : MenuActionBarActivity
  {
    #region Private Fields

    /// <summary>
    /// Assigned only when GetSubInteraction creates the fragment; OnContextMenuClosed forwards to
    /// it when set.
    /// </summary>
    private ProblemSelectionFragment problemSelectionFragment;
    private StationListFragment stationList;

    /// <summary>
    /// Built in OnCreate but never attached itself; each show replaces it with a new instance that
    /// copies its user rights and flags.
    /// </summary>
    private StationStatusFragment stationStatusFragment;

    /// <summary>
    /// True in landscape; decides both the layout and whether a details pane is kept beside the
    /// list.
    /// </summary>
    private bool masterDetails;

    /// <summary>
    /// Null in portrait, or when portrait OnCreate removed a leftover details fragment.
    /// </summary>
    private StationDetailsFragment stationDetails;
    private TourInfoReceiver tourInfoReceiver;

    #endregion Private Fields

    #region Properties

    protected override bool HomeButtonAsUp
    {
      get { return false; }
    }

    #endregion Properties

    #region Events

    public override void OnContextMenuClosed(IMenu menu)
    {
      base.OnContextMenuClosed(menu);
      if (problemSelectionFragment != null)
      {
        problemSelectionFragment.OnContextMenuClosed(menu);
      }
    }

    /// <summary>
    /// Types are compared exactly, so a T not listed below falls through to the base
    /// implementation.
    /// </summary>
    public override T GetSubInteraction<T>()
    {
      if (typeof(IStationInteraction) == typeof(T))
      {
        return stationList as T;
      }

      if (typeof(IStationDetailInteraction) == typeof(T))
      {
        // Returns null in portrait, where no details fragment is kept.
        return stationDetails as T;
      }

      if (typeof(IStationStatusInteraction) == typeof(T))
      {
        return stationStatusFragment as T;
      }

      if (typeof(IDialogInteraction) == typeof(T))
      {
        Fragment fragment = FragmentManager.FindFragmentByTag(typeof(IDialogInteraction).FullName);
        if (fragment == null)
        {
          fragment = new Fragments.DialogFragment();
          // ExecutePendingTransactions runs the commit at once, so the fragment is attached before
          // the caller uses it.
          FragmentManager.BeginTransaction().Add(fragment, typeof(IDialogInteraction).FullName).Commit();
          FragmentManager.ExecutePendingTransactions();
        }

        return fragment as T;
      }

      if (typeof(IProblemSelectionInteraction) == typeof(T))
      {
        Fragment problemFragment = FragmentManager.FindFragmentById(Resource.Id.ProblemSelectionFragment);
        if (problemFragment == null)
        {
          // Stores the new fragment in the field too, so context-menu closes reach it; a fragment
          // found by id does not update the field.
          problemFragment = problemSelectionFragment = new ProblemSelectionFragment();
          FragmentManager.BeginTransaction().Add(Resource.Id.ProblemSelectionFragment, problemSelectionFragment).Commit();
          FragmentManager.ExecutePendingTransactions();
        }

        return problemFragment as T;
      }

      if (typeof(IWeightReturnInteraction) == typeof(T))
      {
        Fragment weightReturnFragment = FragmentManager.FindFragmentById(Resource.Id.WeightReturnFragment);
        if (weightReturnFragment == null)
        {
          weightReturnFragment = new WeightReturnFragment();
          FragmentManager.BeginTransaction().Add(Resource.Id.WeightReturnFragment, weightReturnFragment).Commit();
          FragmentManager.ExecutePendingTransactions();
        }

        return weightReturnFragment as T;
      }

      if (typeof(ISwapNumberInteraction) == typeof(T))
      {
        Fragment swapNumberFragment = FragmentManager.FindFragmentById(Resource.Id.SwapNumberFragment);
        if (swapNumberFragment == null)
        {
          swapNumberFragment = new SwapNumberFragment();
          FragmentManager.BeginTransaction().Add(Resource.Id.SwapNumberFragment, swapNumberFragment).Commit();
          FragmentManager.ExecutePendingTransactions();
        }

        return swapNumberFragment as T;
      }

      if (typeof(IFunctionsDialogInteraction) == typeof(T))
      {
        Fragment fragment = FragmentManager.FindFragmentById(Resource.Id.DialogFragment);
        if (fragment == null)
        {
          // Created with DismissFunctionsDialog set, and added by tag without a container view.
          fragment = new FunctionsDialogInteractionFragment() { DismissFunctionsDialog = true };
          FragmentManager.BeginTransaction().Add(fragment, typeof(IFunctionsDialogInteraction).FullName).Commit();
          FragmentManager.ExecutePendingTransactions();
        }

        return fragment as T;
      }

      return base.GetSubInteraction<T>();
    }

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      // Landscape selects the master-detail layout with the details pane beside the list.
      masterDetails = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
      SetContentView(masterDetails ? Resource.Layout.StationsLandscape : Resource.Layout.StationsPortrait);
      Log.DebugFormat("OnCreate Landscape = {0} bundle = {1}", masterDetails, bundle);
      FragmentTransaction transaction = FragmentManager.BeginTransaction();

      if (stationStatusFragment == null)
      {
        stationStatusFragment = new StationStatusFragment();
        stationStatusFragment.DirectStationStatus += StationsStatusSet;
      }

      if (stationList == null)
      {
        // After recreation the manager restores the list fragment, so it is reused instead of
        // added twice.
        Fragment stationListFragment = FragmentManager.FindFragmentById(Resource.Id.StationListFragment);
        if (stationListFragment == null)
        {
          stationList = new StationListFragment();
          transaction.Add(Resource.Id.StationListFragment, stationList);
        }
        else
        {
          this.stationList = (StationListFragment)stationListFragment;
        }

        // Subscribed in both branches, so a restored list also raises status-selection events
        // here.
        stationList.ShowStatusSelectionDialog += StationListShowStatusSelectionFragment;
      }

      Fragment detailsFragment = FragmentManager.FindFragmentById(Resource.Id.StationDetailsFragment);
      if (masterDetails)
      {
        if (detailsFragment == null)
        {
          stationDetails = new StationDetailsFragment();
          transaction.Add(Resource.Id.StationDetailsFragment, stationDetails);
        }
        else if (detailsFragment is StationDetailsFragment)
        {
          stationDetails = (StationDetailsFragment)detailsFragment;
        }
        else
        {
          stationDetails = new StationDetailsFragment();
          transaction.Replace(Resource.Id.StationDetailsFragment, stationDetails);
        }
      }
      else
      {
        // In portrait, a details fragment restored from an earlier landscape run is removed and no
        // details reference is kept.
        if (detailsFragment != null)
        {
          stationDetails = null;
          transaction.Remove(detailsFragment);
        }
      }

      // Committed even when no step above queued a change.
      transaction.Commit();

      tourInfoReceiver = new TourInfoReceiver(this);
    }

    private void StationListShowStatusSelectionFragment(object sender, StationStatusDialogEventArgs e)
    {
      if (e.Show)
      {
        // Portrait hides the container when the status panel closes, so it is made visible before
        // being filled.
        this.FindViewById(Resource.Id.StationDetailsFragment).Visibility = ViewStates.Visible;
        FragmentTransaction transaction = FragmentManager.BeginTransaction();
        // A new status fragment is built for each show and inherits the previous instance's rights
        // and flags.
        stationStatusFragment = RecreateStationStatusFragment();
        if (masterDetails)
        {
          // Landscape swaps the details fragment out; portrait adds into the empty container.
          transaction.Replace(Resource.Id.StationDetailsFragment, stationStatusFragment);
        }
        else
        {
          transaction.Add(Resource.Id.StationDetailsFragment, stationStatusFragment);
        }

        transaction.Commit();
      }
      else
      {
        FragmentTransaction transaction = FragmentManager.BeginTransaction();
        if (masterDetails)
        {
          // Puts back the kept details instance, which stays referenced while the status fragment
          // is shown.
          transaction.Replace(Resource.Id.StationDetailsFragment, stationDetails);
        }
        else
        {
          // Portrait removes whatever is in the container and hides the container again.
          transaction.Remove(FragmentManager.FindFragmentById(Resource.Id.StationDetailsFragment));
          this.FindViewById(Resource.Id.StationDetailsFragment).Visibility = ViewStates.Gone;
        }

        transaction.Commit();
      }
    }

    /// <summary>
    /// Copies the four user-right flags and the report-problems and reset flags, then subscribes
    /// the new instance so its status choice reaches the list.
    /// </summary>
    private StationStatusFragment RecreateStationStatusFragment()
    {
      var fragment = new StationStatusFragment();
      if (stationStatusFragment != null)
      {
        fragment.UserRightArrival = stationStatusFragment.UserRightArrival;
        fragment.UserRightBeginLoadingUnloading = stationStatusFragment.UserRightBeginLoadingUnloading;
        fragment.UserRightEndLoadingUnloading = stationStatusFragment.UserRightEndLoadingUnloading;
        fragment.UserRightDeparture = stationStatusFragment.UserRightDeparture;
        fragment.ReportProblemsEnabled = stationStatusFragment.ReportProblemsEnabled;
        fragment.StationResetEnabled = stationStatusFragment.StationResetEnabled;
      }

      fragment.DirectStationStatus += StationsStatusSet;

      return fragment;
    }

    private void StationsStatusSet(object sender, StationStatusEventArgs e)
    {
      // Passes the status chosen in the status panel on to the station list.
      stationList.SetStationsStatus(e.StationStatus);
    }

    #endregion Events
  }
}
