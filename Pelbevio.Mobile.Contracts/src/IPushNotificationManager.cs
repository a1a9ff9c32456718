/*
 * Push token manager: the token is initialized from four credentials by InitTokenAsync or
 * TryInitTokenAsync and removed by ClearTokenAsync, changes are signalled by TokenChanged, and
 * messages arrive through MessageReceived.
 */
using System;
using System.Threading.Tasks;

namespace Pelbevio.Mobile.Contracts
{
    public interface IPushNotificationManager
    {
        event EventHandler TokenChanged;

        event EventHandler<ValueEventArgs<IPushMessage>> MessageReceived;

        string Token { get; set; }

        Task TryInitTokenAsync(string applicationId, string apiKey, string databaseUrl, string senderId);

        Task InitTokenAsync(string applicationId, string apiKey, string databaseUrl, string senderId);

        Task ClearTokenAsync();
    }
}
