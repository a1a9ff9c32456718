/*
 * Lets the user pick a driving state from a single-choice dialog whenever the driving status
 * service raises its request event. The constructor subscribes to that event. The handler builds
 * one labelled entry per distinct DrivingState value, shows the dialog on the main thread, and
 * writes the chosen state back, stamped with the present time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Dependencies
{
   internal sealed class DrivingStateInteraction
   {
      private readonly INavigationService navigationService;
      private readonly IDrivingStatus drivingStatus;

      public DrivingStateInteraction(INavigationService navigationService, IDrivingStatus drivingStatus)
      {
         this.navigationService = navigationService;
         this.drivingStatus = drivingStatus;

         // Subscribing in the constructor means the dialog can be requested as soon as the
         // instance is resolved.
         this.drivingStatus.DrivingStateDialogRequested += DrivingStateDialogRequested;
      }

      private void DrivingStateDialogRequested(object sender, EventArgs e)
      {
         ShowDrivingStateDialog();
      }

      private void ShowDrivingStateDialog()
      {
         DrivingState currentDrivingState = drivingStatus.CurrentDrivingState;
         DateTimeOffset timestamp = drivingStatus.Timestamp;

         List<Tuple<DrivingState, string>> drivingStateList = new List<Tuple<DrivingState, string>>();
         // Only the current state carries a timestamp, so only its entry shows an elapsed time.
         // Alias names repeat values, so each state is listed once.
         foreach (DrivingState state in Enum.GetValues(typeof(DrivingState)).Cast<DrivingState>().Distinct())
         {
            drivingStateList.Add(CreateDrivingStateTuple(state, state == currentDrivingState ? timestamp : DateTimeOffset.MinValue));
         }

         // The list is built on the calling thread, and only the dialog and the state update run
         // on the main thread.
         DeviceEx.InvokeOnMainThreadAsync(async () =>
         {
            Tuple<DrivingState, string> selectedDrivingStateTuple = await navigationService.DisplaySingleChoiceDialogAsync(
                AppResources.Properties.Strings.Menu_DrivingState_Title,
                drivingStateList,
                true,
                tuple => tuple.Item2);

            // A null result leaves the current driving state unchanged.
            if (selectedDrivingStateTuple != null)
            {
               await drivingStatus.SetCurrentDrivingStateAsync(selectedDrivingStateTuple.Item1, DateTimeOffset.Now);
            }
         },
         false);
      }

      /// <summary>
      /// Builds the dialog label: the state's localized name, plus a bracketed elapsed-time suffix
      /// when a real timestamp is given.
      /// </summary>
      private Tuple<DrivingState, string> CreateDrivingStateTuple(DrivingState drivingState, DateTimeOffset timestamp)
      {
         string drivingStateString;
         switch (drivingState)
         {
            case DrivingState.Drive:
               drivingStateString = AppResources.Properties.Strings.DrivingState_Drive;
               break;
            case DrivingState.Work:
               drivingStateString = AppResources.Properties.Strings.DrivingState_Work;
               break;
            case DrivingState.Break:
               drivingStateString = AppResources.Properties.Strings.DrivingState_Break;
               break;
            // Availability and any value not named here share the availability label.
            case DrivingState.Availability:
            // fall through
            default:
               drivingStateString = AppResources.Properties.Strings.DrivingState_Availability;
               break;
         }

         // MinValue and MaxValue serve as "no timestamp" markers, so only the entry for the
         // current state gets a suffix.
         if (timestamp != DateTimeOffset.MinValue && timestamp != DateTimeOffset.MaxValue)
         {
            // Example: a timestamp 1 day 2 h 5 min ago gives Days 1, Hours 2, Minutes 5 and the
            // format with days. A timestamp 3 h 20 min ago gives Hours 3, Minutes 20 and the
            // shorter format.
            TimeSpan diff = DateTimeOffset.Now.Subtract(timestamp.LocalDateTime);
            if (diff >= TimeSpan.FromDays(1))
            {
               drivingStateString += " [" + string.Format(AppResources.Properties.Strings.DrivingPeriodItem_SpanFormatWithDays, diff.Days, diff.Hours, diff.Minutes) + "]";
            }
            else
            {
               drivingStateString += " [" + string.Format(AppResources.Properties.Strings.DrivingPeriodItem_SpanFormat, diff.Hours, diff.Minutes) + "]";
            }
         }

         return new Tuple<DrivingState, string>(drivingState, drivingStateString);
      }
   }
}
