using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// A job that syncs all of its work in one call.
    /// </summary>
    interface ISynchronizationJob
    {
        /// <summary>
        /// Synchronizes synchronously
        /// </summary>
        /// <returns>(-1) - Error. 0 - Busy. 1 - OK.</returns>
        Task<int> SynchronizeAsync(CancellationToken token);
    }
}
