/*
 * Fills one tour list item view from an IPresentationTour. UpdateView looks up each child view by
 * id and writes the tour number, an unread marker, and the planned start and end in the user's
 * date-time format. It also writes the destinations and an optional trailer and description, which
 * are hidden when blank. A single info line shows "active" or "changed", and "active" wins when
 * both apply. Text and colours come from the application context's resources, so no activity is
 * needed.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.InTouchService.Contracts;
using System;
using System.Globalization;
using System.Text;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
	internal class TourInfoAdapter
	{
		internal void UpdateView(IPresentationTour tour, View view, bool newView)
		{
			TextView txtTourNo = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_TourNo);
			TextView txtTourStatus = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_TourStatus);
			TextView txtStartLabel = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_StartDateLabel);
			TextView txtEndLabel = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_EndDateLabel);
			View trailerPanel = view.FindViewById(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_TrailerPanel);
			TextView txtTourTrailer = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_Trailer);
			TextView txtTourDesription = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_Caption);
			TextView txtTourInfo = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_TourInfo);

			// Invariant culture keeps the tour number's text the same whatever the device locale
			// is.
			txtTourNo.Text = tour.CarloTourNr.ToString(CultureInfo.InvariantCulture);
			// Only tours in Base status get the unread text; every other status writes an empty
			// string, so no older text remains in the view.
			txtTourStatus.Text = (tour.Status == TourStatus.Base) ? GetString(Resource.String.TourListItem_Unread) : string.Empty;
			// A missing planned time gives an empty label instead of a null.
			txtStartLabel.Text = tour.LocalPlannedFrom?.ToString(PreferenceManager.Instance.DateTimeFormat) ?? string.Empty;
			txtEndLabel.Text = tour.LocalPlannedTo?.ToString(PreferenceManager.Instance.DateTimeFormat) ?? string.Empty;

			TextView txtStartDestination = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_StartDestiation);
			TextView txtEndDestination = view.FindViewById<TextView>(Pelbevio.InTouch.Presentation.Common.Resource.Id.TourListitem_EndDestiation);
			txtStartDestination.Text = tour.StartDestination;
			txtEndDestination.Text = tour.EndDestination;

         // A trailer that is only whitespace counts as blank. Gone hides the whole panel and frees
         // its space.
         if (!string.IsNullOrWhiteSpace(tour.Trailer))
         {
            trailerPanel.Visibility = ViewStates.Visible;
            txtTourTrailer.Text = tour.Trailer;
         }
         else
         {
            trailerPanel.Visibility = ViewStates.Gone;
         }

			// The description follows the same rule: it is shown only with visible text, otherwise
			// it is collapsed.
			if (!string.IsNullOrWhiteSpace(tour.Description))
			{
            txtTourDesription.Visibility = ViewStates.Visible;
				txtTourDesription.Text = tour.Description;
			}
			else
			{
            txtTourDesription.Visibility = ViewStates.Gone;
			}

			// Active is tested first, so a tour that is both active and changed shows only the
			// active notice.
			if (tour.Status == TourStatus.Active)
			{
				txtTourInfo.SetText(Resource.String.TourListItem_Active);
				txtTourInfo.SetTextColor(GetColor(Resource.Color.tourlistiteminfo_active));
				txtTourInfo.Visibility = ViewStates.Visible;
			}
			else if (tour.Changed)
			{
				txtTourInfo.SetText(Resource.String.TourListItem_Changed);
				txtTourInfo.SetTextColor(GetColor(Resource.Color.tourlistiteminfo_changed));
				txtTourInfo.Visibility = ViewStates.Visible;
			}
			else
			{
				// With neither state, the info line is collapsed so it takes no space in the row.
				txtTourInfo.Visibility = ViewStates.Gone;
			}
		}

		Color GetColor(int id)
		{
			return Android.App.Application.Context.Resources.GetColor(id);
		}
		string GetString(int id)
		{
			return Android.App.Application.Context.Resources.GetString(id);
		}
	}
}
