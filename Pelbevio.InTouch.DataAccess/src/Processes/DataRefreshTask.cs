/*
 * Base class for tasks that react to repository refreshes. StartAsync subscribes the abstract
 * handler to DataRefreshed and completes at once, and Halt removes that subscription.
 */
using System;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Utils;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    public abstract class DataRefreshTask : StartableTaskBase
    {
        protected readonly IDataRepository DataRepository;

        protected DataRefreshTask(IDataRepository dataRepository)
        {
            DataRepository = dataRepository;
        }

        /// <summary>
        /// Reads the repository's configuration on each access, so subclasses see the values from
        /// the latest refresh.
        /// </summary>
        protected IInTouchConfiguration Configuration => DataRepository.Configuration;

        public override System.Threading.Tasks.Task StartAsync()
        {
            DataRepository.DataRefreshed += DataRepositoryDataRefreshed;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public override void Halt()
        {
            DataRepository.DataRefreshed -= DataRepositoryDataRefreshed;
        }

        protected abstract void DataRepositoryDataRefreshed(object sender, EventArgs ev);

        protected IVehicleSession GetVehicleSession()
        {
            return DataRepository.VehicleSession;
        }
    }
}
