/*
 * Two interfaces: the base offers the configuration and a DataRefreshed event, and the full one
 * adds the last synchronization time, the vehicle session and property-change notification.
 */
using System;
using System.ComponentModel;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    using InTouchService.Contracts;

    public interface IDataRepository : IDataRepositoryBase, INotifyPropertyChanged
    {
        DateTime LastSynchronization { get; }

        IVehicleSession VehicleSession { get; }
    }

    public interface IDataRepositoryBase
    {
        event EventHandler<SynchronizationEventArgs> DataRefreshed;

        IInTouchConfiguration Configuration { get; }
    }
}
