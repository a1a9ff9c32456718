namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Wide corridor lvl for RoteX service (1 = Loose, 2 - Normal, 3 - Narrow).
	/// </summary>
	public enum CorridorNavigation
	{
		/// <summary>
		/// The enum's own summary numbers the levels differently from these names.
		/// </summary>
		Deactivated = 0,
		Strict = 1,
		Moderate = 2,
		Minimal = 3,
	}
}
