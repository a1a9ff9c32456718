namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Carlo equivalent to STR_FREETEXTMSG_STATUS
	/// </summary>
	public enum MessageStatus : short
	{
		/// <summary>
		/// Added uses 999, far outside the other values, so do not assume the values are
		/// contiguous.
		/// </summary>
		Arrived = 0,
		Read = 1,
		Error = 2,
		Sent = 3,
		Pending = 4,
		Added = 999,
		InProgress = 5,
		Unread = Sent,
		NotYetReceived = Pending,
		// The M4A app's names.
		MessageReceived = Arrived,
		MessageRead = Read,
		Send = Pending,
		MessageShown = 6,
		MessageAcknowledged,
	}
}
