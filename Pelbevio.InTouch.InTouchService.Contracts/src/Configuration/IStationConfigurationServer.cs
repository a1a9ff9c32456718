/*
 * Server-side station settings: lines, caption, customized station and position fields, and
 * signature data, none marked [JsonProperty]; GetStationConfigurationServer returns this type.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public interface IStationConfigurationServer : IStationConfiguration
	{
		string[] StationLines { get; }

		string StationCaption { get; }

		string[] CustomizedStationFields { get; }

		string[] CustomizedStationFieldsUnload { get; }

		string[] CustomizedPositionFields { get; }

		string[] SignatureData { get; }
	}
}
