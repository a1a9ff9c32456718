/*
 * Read-only device strings: application version, identifier, general information and power debug
 * text.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IDevice
    {
        string ApplicationVersion { get; }

        string DeviceId { get; }

        string DeviceInfo { get; }

        string DebugPowerInfo { get; }
    }
}
