namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Processing point for problem messages
	/// </summary>
	public enum ProblemMessageTourStopType
	{
		/// <summary>
		/// Problem messages may be created stations regardless wether they are loading, unloading or other station types
		/// </summary>
		All,
		/// <summary>
		/// Problem messages may be created loading stations
		/// </summary>
		Loading,
		/// <summary>
		/// Problem messages may be created unloading stations
		/// </summary>
		Unloading
	}
}
