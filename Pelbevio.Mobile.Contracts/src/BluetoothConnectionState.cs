/*
 * States exposed by IBluetooth.ConnectionState; IncorrectDevice is first, so it is the default
 * zero value.
 */
namespace Pelbevio.Mobile.Contracts
{
    public enum BluetoothConnectionState
    {
        IncorrectDevice,
        Error,
        Connected,
        Disconnected,
        Connecting,
    }
}
