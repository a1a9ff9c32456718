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
	}
}
