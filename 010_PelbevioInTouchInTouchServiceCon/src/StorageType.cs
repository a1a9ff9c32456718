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
		ChecklistGeneral,
		ChecklistHistory,
		WorkProgress,
	}
}
