using System.Threading.Tasks;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// What the app knows about the device and itself: its id, its folders, network and power state for the
    /// log, and the task factory all server calls run on.
    /// </summary>
    public interface IApplicationInfoProvider
    {
        string DeviceId { get; }

        string ApplicationVersion { get; }

        string CachedApplicationDir { get; }

        string PrivateApplicationDir { get; }

        string GetNetworkState();

        string GetPowerInfo();

        TaskFactory GetCommunicationTaskFactory();

        /// <summary>
        /// Connection details of the service point of the url, for the log; clear closes its idle connections.
        /// </summary>
        string GetServicePointInfo(string url, bool clear);
    }
}
