namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// The code of line on InTouch station screen
	/// </summary>
	public enum LineGroup
	{
		/// <summary>
		/// Main data group
		/// </summary>
		Main,
		/// <summary>
		/// Contact data group
		/// </summary>
		Contact,
		/// <summary>
		/// Details group
		/// </summary>
		Details,
		/// <summary>
		/// Position group
		/// </summary>
		Position,
		StationDetail = Details,
		MainFooter = Details,
	}
}
