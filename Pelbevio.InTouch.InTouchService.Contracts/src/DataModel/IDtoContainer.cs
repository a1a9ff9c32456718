namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	/// <summary>
	/// Common identifiers for a data transfer: company, vehicle login and driver session.
	/// </summary>
	public interface IDtoContainer
	{
		/// <summary>
		/// Gets or sets the company id.
		/// </summary>
		/// <value>The company id.</value>
		int CompanyId { get; set; }

		/// <summary>
		/// Gets or sets the vehicle login.
		/// </summary>
		/// <value>The vehicle login.</value>
		string VehicleLogin { get; set; }

		/// <summary>
		/// Gets or sets the session id (driver)
		/// </summary>
		/// <value>The session id (driver).</value>
		string SessionId { get; set; }
	}
}
