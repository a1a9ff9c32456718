/*
 * Bluetooth link contract that covers discovery through DeviceList, connection and byte transfer
 * through Send and a ReceiveData handler. Connect takes no address, so it uses the settable
 * DeviceAddress. The four events use plain EventHandler, so listeners read the new values from the
 * properties.
 */
using System;

namespace Pelbevio.Mobile.Contracts
{
    public interface IBluetooth
    {
        event EventHandler InterfaceStateChanged;

        event EventHandler DeviceListChanged;

        event EventHandler ConnectionStateChanged;

        event EventHandler DataReceived;

        BluetoothInterfaceState InterfaceState { get; }

        BluetoothConnectionState ConnectionState { get; }

        string DeviceName { get; }

        string DeviceAddress { get; set; }

        IBluetoothDevice[] DeviceList { get; }

        void Connect();

        void Disconnect();

        void Reset();

        void StartListen(string serviceName, string uuid);

        bool Send(byte[] data, int len);

        void ReceiveData(Action<IDataBuffer> handler);
    }
}
