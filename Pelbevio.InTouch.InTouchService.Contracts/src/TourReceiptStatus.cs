namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Carlo equivalent to TOURRECEIPT STATUS.
	/// </summary>
	public enum TourReceiptStatus : short
	{
		/// <summary>
		/// Empty.
		/// </summary>
		None = 0,

		/// <summary>
		/// These equal TourStatus UpdateSent, UpdateArrivedUnread and Pending, each plus 1000,
		/// apart from Pending, which is 8 there.
		/// </summary>
		UpdateSent = 1012,
		UpdateArrivedUnread = 1013,
		UpdatePending = 1014,
	}
}
