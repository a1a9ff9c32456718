namespace Pelbevio.InTouch.InTouchService.Contracts
{
	/// <summary>
	/// Types of storage for internal encryption purpose.
	/// </summary>
	public enum StorageType : short
	{
		/// <summary>
		/// Implicit numbering; reordering changes stored values.
		/// </summary>
		TransportOrder,
		Complaint,
		Tour,
		Order,
		TextMessage,
		Position,
		Sscc,
		Message = TextMessage,
		Item = Order,
		// The M4A app's checklist storages.
		Tours = Tour,
		ChecklistItem = Position,
		Station = 7,
		// A general checklist becomes a message: its files name the message (ChecklistPresenter).
		ChecklistGeneral = Message,
		ChecklistHistory = 9,
		WorkProgress,
	}
}
