/*
 * Runs synchronization jobs and returns a count, checks whether any file is left to sync, and
 * downloads a single file given as IFile or IFileEx.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    using System.Threading;

    public interface IDataSynchronizer
	{
		bool AnyFileToSync();

        Task<int> LaunchSynchJobsAsync(CancellationToken token);

		Task<bool> DownloadAsync(IFile file, CancellationToken token);

		Task<bool> DownloadAsync(IFileEx file, CancellationToken token);
	}
}
