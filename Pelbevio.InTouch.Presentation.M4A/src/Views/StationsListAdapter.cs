/*
 * Adapter for a draggable list of stations built on DraggableListAdapter. GetView reuses or
 * inflates StationItemView rows, sets button visibility from the Show flags and a per-position
 * inactive array, and passes on check-button clicks as the adapter's own event.
 * NotifyDataSetChanged resizes the inactive array to the item count and resets every row to
 * active. SetActive calls therefore only last until the next list change. CanDragItem refuses a
 * move that would carry a station past a station that lists it as associated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.Common;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Reflection;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
   internal class StationsListAdapter : DraggableListAdapter<IPresentationStation>
   {
      #region Events
      public event EventHandler<AdapterView.ItemClickEventArgs> CheckButtonClick;
      #endregion Events

      #region Fields
      private static readonly Pelbevio.Mobile.Contracts.Logger.ILog log = Pelbevio.Mobile.Common.Logger.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Indexed by list position, where true means inactive; its length matches ItemsList only
      /// after NotifyDataSetChanged has run.
      /// </summary>
      private bool[] inactives = new bool[0];
      #endregion Fields

      #region Constructors
      /// <summary>
      /// Tells the base class which child view acts as the drag handle.
      /// </summary>
      public StationsListAdapter()
         : base(Resource.Id.StationItem_DraggingButton)
      {

      }
      #endregion Constructors

      #region Properties
      public Context Context { get; set; }
      public bool ShowDetailsButton { get; set; }
      public bool ShowCheckButton { get; set; }
      public bool ShowDraggingButton { get; set; }
      #endregion Properties

      #region Methods
      #region public
      public override long GetItemId(int position)
      {
         return position;
      }

      public override void NotifyDataSetChanged()
      {
         // The new array discards all earlier SetActive states, so every row starts active after a
         // data change.
         inactives = new bool[ItemsList.Count];
         base.NotifyDataSetChanged();
      }

      public override View GetView(int position, View convertView, ViewGroup parent)
      {
         StationItemView itemView;
         if (convertView != null)
         {
            itemView = (StationItemView)convertView;
         }
         else
         {
            itemView = (StationItemView)LayoutInflater.From(Context).Inflate(Resource.Layout.StationItem, null);
            // The handler is attached only on inflation; recycled views already carry it, and
            // attaching again would raise duplicate events.
            itemView.CheckButtonClick += this.CheckButtonClicked;
         }
         itemView.DetailsButtonVisible = ShowDetailsButton;
         itemView.DraggingButtonVisible = ShowDraggingButton;
         // Invisible rather than Gone keeps the button's space, so rows line up whether or not
         // their check button shows.
         itemView.CheckButtonVisible = (!inactives[position] && ShowCheckButton) ? ViewStates.Visible : ViewStates.Invisible;
         // Recycled views may still hold an earlier checked state, so it is cleared for each bind.
         itemView.Checked = false;
         itemView.Station = this[position];
         itemView.ItemId = position;
         return itemView;
      }

      public IEnumerable<IPresentationStation> GetSelectedStations(SparseBooleanArray checkedItemPositions)
      {
         if (checkedItemPositions == null)
         {
            yield break;
         }

         int count = checkedItemPositions.Size();
         IPresentationStation[] stations = this.ItemsList.ToArray();

         for (int i = 0; i < count; i++)
         {
            if (checkedItemPositions.ValueAt(i))
            {
               int key = checkedItemPositions.KeyAt(i);
               // Checked keys are treated as 1-based: with 5 stations, key 3 yields stations[2],
               // while key 0 or key 6 is logged and skipped.
               if (key > 0 && key <= stations.Length)
               {
                  yield return stations[key - 1];
               }
               else
               {
                  log.ErrorFormat("GetSelectedStations {0} {1} {2} {3}", count, true, key, stations.Length);
               }
            }
         }
      }

      public int GetStationPosition(IPresentationStation station)
      {
         return this.ItemsList.IndexOf(station);
      }

      public void SetActive(IPresentationStation station, bool active)
      {
         if (GetStationPosition(station) != -1)
         {
            // Calls the base method directly, because the override would reset the inactive array
            // and lose the value just set.
            inactives[GetStationPosition(station)] = !active;
            base.NotifyDataSetChanged();
         }
      }
      #endregion public

      #region protected
      /// <summary>
      /// Moving down from 1 to 4 checks positions 4, 3 and 2; moving up from 4 to 1 checks 1, 2 and
      /// 3. If any checked station lists the dragged station's CarloStationId as associated, the
      /// drag is refused.
      /// </summary>
      protected override bool CanDragItem(int startPosition, int endPosition)
      {
         if (startPosition < endPosition)
         {
            for (int i = endPosition; i > startPosition; i--)
            {
               // A null association list compares as null rather than true, so it counts as having
               // no associations.
               if (this[i].AssociatedStationsIds?.Contains(this[startPosition].CarloStationId) == true)
               {
                  return false;
               }
            }
         }

         if (startPosition > endPosition)
         {
            for (int i = endPosition; i < startPosition; i++)
            {
               if (this[i].AssociatedStationsIds?.Contains(this[startPosition].CarloStationId) == true)
               {
                  return false;
               }
            }
         }

         return true;
      }
      #endregion protected

      private void CheckButtonClicked(object sender, AdapterView.ItemClickEventArgs e)
      {
         if (CheckButtonClick != null)
         {
            // Raised with the adapter as sender, so subscribers see the adapter rather than the
            // row view.
            CheckButtonClick(this, e);
         }
      }
      #endregion Methods
   }
}
