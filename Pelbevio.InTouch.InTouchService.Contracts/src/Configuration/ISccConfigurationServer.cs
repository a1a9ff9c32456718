namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Position gives this entry's place among the server's SSCC configurations.
	/// </summary>
	public interface ISccConfigurationServer : ISccConfiguration
	{
		/// <summary>
		/// Gets the position.
		/// </summary>
		/// <value>The position.</value>
		int Position { get; }
	}
}
