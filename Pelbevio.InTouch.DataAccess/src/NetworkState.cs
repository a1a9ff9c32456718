/*
 * Tracks whether the device is offline from the platform's network availability flag, and raises
 * ConnectivityStateChanged only when that flag flips. StartAsync subscribes to NetworkChange and
 * then reads availability again, because the field's first value was taken when the object was
 * built and may be out of date by then; Halt unsubscribes. Every change, whether at start or from
 * the platform event, goes through Update, which compares the new state with the old one, stores
 * it, logs it and posts the event.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess
{
    /// <summary>
    /// Follows the device's network availability and tells listeners when it goes off or on line.
    /// </summary>
    internal class NetworkState : StartableTaskBase, INetworkState
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NetworkState));

        /// <summary>
        /// Volatile, so a write made from the platform event's thread is seen by readers of
        /// IsOffline without a lock.
        /// </summary>
        private volatile bool isOffline = !NetworkInterface.GetIsNetworkAvailable();

        public event EventHandler<ConnectivityStateChangedEventArgs> ConnectivityStateChanged;

        public bool IsOffline => this.isOffline;

        public string DebugInfo
        {
            get
            {
                try
                {
                    // Each interface that is up is shown as name(type). Listing interfaces can
                    // throw, and the catch keeps DebugInfo usable in the log when it does.
                    var up = NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up).Select(i => $"{i.Name}({i.NetworkInterfaceType})");
                    return $"Offline:{this.isOffline} Up:{string.Join(",", up)}";
                }
                catch (Exception e)
                {
                    return $"Offline:{this.isOffline} {e.Message}";
                }
            }
        }

        public override Task StartAsync()
        {
            NetworkChange.NetworkAvailabilityChanged += this.OnNetworkAvailabilityChanged;
            this.Update(!NetworkInterface.GetIsNetworkAvailable());
            return Task.CompletedTask;
        }

        public override void Halt()
        {
            NetworkChange.NetworkAvailabilityChanged -= this.OnNetworkAvailabilityChanged;
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e) => this.Update(!e.IsAvailable);

        private void Update(bool offline)
        {
            // A repeated report of the same state is dropped, so listeners hear each transition
            // only once.
            if (this.isOffline == offline)
            {
                return;
            }

            this.isOffline = offline;
            log.Debug($"Connectivity changed {this.DebugInfo}");
            this.ConnectivityStateChanged.PostEvent(this, new ConnectivityStateChangedEventArgs(offline));
        }
    }
}
