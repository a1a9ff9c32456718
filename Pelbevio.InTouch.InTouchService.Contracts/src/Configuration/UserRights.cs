namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Editable, Readonly or Hidden access to a status field.
	/// </summary>
	public enum UserRights
	{
		Editable,
		Readonly,
		Hidden,
		None = Editable,
		// The M4A app's names: Try lets a change be tried (it may be refused).
		Clear = Editable,
		ReadOnly = Readonly,
		Try,
		// The M4A station details' names of the status buttons' rights.
		AllowClick = Editable,
		NotAvailableNoVisible = Readonly,
		NotAvailableHide = Hidden,
	}
}
