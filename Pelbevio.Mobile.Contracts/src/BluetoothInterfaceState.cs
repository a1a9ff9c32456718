/*
 * States exposed by IBluetooth.InterfaceState; the default zero value is On, not Off.
 */
namespace Pelbevio.Mobile.Contracts
{
    public enum BluetoothInterfaceState
    {
        On,
        Off,
        Discovering,
    }
}
