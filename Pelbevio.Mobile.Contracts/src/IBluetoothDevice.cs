/*
 * A discovered Bluetooth device with its address, its name and its service UUID strings.
 */
namespace Pelbevio.Mobile.Contracts
{
    public interface IBluetoothDevice
    {
        string Address { get; }

        string Name { get; }

        string[] Uuids { get; }
    }
}
