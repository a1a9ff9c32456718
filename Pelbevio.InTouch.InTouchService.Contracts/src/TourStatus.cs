namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Carlo equivalent for STR_MT_TOUR_STATUS_...
	/// </summary>
	public enum TourStatus : short
	{
		/// <summary>
		/// Values are explicit; Added uses 999, outside the 0 to 13 range.
		/// </summary>
		ArrivedUnread = 0,
		Read = 1,
		Accepted = 2,
		Declined = 3,
		Active = 4,
		Finished = 5,
		Deleted = 6,
		Sent = 7,
		Pending = 8,
		Reset = 9,
		Error = 10,
		Archived = 11,
		UpdateSent = 12,
		UpdateArrivedUnread = 13,
		Added = 999,
		Cleared = 14,
		Default = 15,
		Loaded = 16,
		Published = 17,
		Planned = ArrivedUnread,
		NewTour = ArrivedUnread,
		TS_NEW = ArrivedUnread,
		Received = ArrivedUnread,
		Confirmed = Read,
		SemiConfirmed = Accepted,
		TS_ASSIGNED = Accepted,
		Rejected = Declined,
		Started = Active,
		Driving = Active,
		TS_ACTIVE = Active,
		Completed = Finished,
		Inactive = Finished,
		Canceled = Deleted,
		Cancelled = Deleted,
		// Still to be marked as arrived on the device (DataDownloader).
		InProgress = Sent,
		Paused = UpdateSent,
		ReadyForTakeover = Reset,
		Damaged = Reset,
		Arrived = UpdateArrivedUnread,
		Changed = UpdateArrivedUnread,
		// The M4A app's names; a tour that reached the device is TourArrived (Downloaded) until accepted.
		Running = Active,
		Beendet = Finished,
		Inaktiv = Inactive,
		TourArrived = 18,
		Downloaded = TourArrived,
		TourClosed,
		Hidden,
		OTWToDispatcher,
		Arrived_open,
		Arrived_closed,
		Arrived_wait_Open,
		Arrived_paused,
		// The M4A tour list's name of a tour not read yet.
		Base = ArrivedUnread,
	}
}
