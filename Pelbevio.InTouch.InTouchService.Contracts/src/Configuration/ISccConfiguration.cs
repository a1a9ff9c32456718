namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// One SSCC scan step; ChecklistNumber is nullable so no checklist can be expressed without a
	/// sentinel.
	/// </summary>
	public interface ISccConfiguration
	{
		/// <summary>
		/// Gets the description on device.
		/// </summary>
		string DescriptionOnDevice { get; }

		/// <summary>
		/// Gets the type of scan.
		/// </summary>
		SsccConfigurationType ScanType { get; }

		/// <summary>
		/// Gets the SSCC status number.
		/// </summary>
		/// <value>The SSCC status number.</value>
		int SsccStatusNumber { get; }

		/// <summary>
		/// Gets the transport status number.
		/// </summary>
		/// <value>The transport status number.</value>
		int TransportStatusNumber { get; }

		/// <summary>
		/// Gets the number of the assigned checklist or <c>null</c> if there is no assignment.
		/// </summary>
		long? ChecklistNumber { get; }
	}
}
