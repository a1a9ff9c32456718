using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Server-side view; members without JsonProperty here are not part of the JSON sent to the app
	/// under opt-in serialization.
	/// </summary>
	public interface IInTouchServerConfiguration : IInTouchConfiguration, IStationConfiguration
	{
		/// <summary>
		/// Gets the type of the operating system.
		/// </summary>
		/// <value>The type of the operating system.</value>
		OperatingSystem OperatingSystem { get; }

		/// <summary>
		/// Gets the maximal message count.
		/// </summary>
		/// <value>The maximal message count.</value>
		int MessageMaximalCount { get; }

		/// <summary>
		/// Gets the message durability in days.
		/// </summary>
		/// <value>The message durability in days.</value>
		int MessageDurability { get; }

		/// <summary>
		/// Gets the caption used for the line 1.
		/// </summary>
		/// <value>The station caption used for the line 1.</value>
		string StationCaption { get; }

		/// <summary>
		/// Gets the first line.
		/// </summary>
		/// <value>The first line.</value>
		string StationLine1 { get; }

		/// <summary>
		/// Gets the second line.
		/// </summary>
		/// <value>The second line.</value>
		string StationLine2 { get; }

		/// <summary>
		/// Gets the station lines.
		/// </summary>
		/// <value>The station lines.</value>
		string[] StationLines { get; }

		/// <summary>
		/// Chooses which stops bound the tour duration, see the enum values.
		/// </summary>
		TourDurationCalculation TourDurationCalculation { get; }

		/// <summary>
		/// Gets a value indicating whether converted custom fields are set.
		/// </summary>
		/// <value><c>true</c> if custom fields are set; otherwise, <c>false</c>.</value>
		bool CustomFieldsConverted { get; }

		/// <summary>
		/// Gets a value indicating whether driver-tour mode schould be used instead vehicle-tour one.
		/// </summary>
		/// <value><c>true</c> if driver-tour schould be used; otherwise, <c>false</c>.</value>
		bool DriverTourOnly { get; }

		/// <summary>
		/// Gets a value indicating whether login is possible with already logged in driver.
		/// </summary>
		/// <value><c>true</c> if login is not possible; otherwise, <c>false</c>.</value>
		bool DeactivateMultipleDriverLogin { get; }

		/// <summary>
		/// Gets a value indicating whether login is possible with already logged in vehicle.
		/// </summary>
		/// <value><c>true</c> if login is not possible; otherwise, <c>false</c>.</value>
		bool DeactivateMultipleVehicleLogin { get; }

		/// <summary>
		/// Server counterpart of TransportTypeConfiguration, read through
		/// GetStationConfigurationServer.
		/// </summary>
		IStationConfigurationServer[] TransportTypeConfigurationServer { get; }

		/// <summary>
		/// The only settable member, so the time zone can be assigned after loading.
		/// </summary>
		TimeZoneInfo TimeZone { get; set; }

		ISccConfigurationServer[] SsccLoadingConfigurationServer { get; }

		ISccConfigurationServer[] SsccUnloadingConfigurationServer { get; }

		/// <summary>
		/// Number and description pairs; Articles on the base interface holds strings only.
		/// </summary>
		IStringMap[] ArticlesWithNumbers { get; }

		IStringMap[] PackagesWithNumbers { get; }

		string IndividualStationTypeSelection { get; }

		IStationConfigurationServer GetStationConfigurationServer(long? stationType);
	}
}
