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
	}
}
