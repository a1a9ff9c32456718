/*
 * Tracks when vehicle data has been synchronized and tells listeners when that data may have
 * changed. Starting subscribes to the synchronizer's success and failure events and stores the
 * vehicle's current modification counter. It also posts an immediate refresh when the network is
 * online, and halting removes the same two handlers. After each successful synchronization, the
 * stored counter is compared with the new one, and DataRefreshed is posted only on the first
 * synchronization or when the counter changed. LastSynchronization and LastModificationCounter are
 * the state shared between startup and those handlers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Communication;

internal class DataRepository : StartableTaskBase, IDataRepository, IDataRepositoryChangeTrigger
{
    private static readonly ILog log = LogManager.GetLogger(typeof(DataRepository));
    private readonly IDataSynchronization dataSynchronization;
    private readonly IDatabase database;
    private readonly IDevice device;
    private readonly INetworkState networkState;
    /// <summary>
    /// MinValue means "never synchronized", and the success handler then notifies whatever the
    /// counter says.
    /// </summary>
    private DateTime lastSynchronizationDateTime = DateTime.MinValue;

    public DataRepository(IDatabase database, IDataSynchronization dataSynchronization, INetworkState networkState,
        IDevice device)
    {
        this.database = database;
        this.dataSynchronization = dataSynchronization;
        this.networkState = networkState;
        this.device = device;
    }

    public event EventHandler<SynchronizationEventArgs> DataRefreshed;
    public event PropertyChangedEventHandler PropertyChanged;

    public override int Order => 1000;

    public DateTime LastSynchronization
    {
        get { return lastSynchronizationDateTime; }
        // PropertyChanged fires only on a real change, so assigning an equal value raises nothing.
        private set
        {
            if (lastSynchronizationDateTime != value)
            {
                lastSynchronizationDateTime = value;
                OnPropertyChanged("LastSynchronization");
            }
        }
    }

    private int? LastModificationCounter { get; set; }

    public IInTouchConfiguration Configuration => VehicleSession?.Vehicle.Configuration;
    public IVehicleSession VehicleSession => database.VehicleSession;

    public override Task StartAsync()
    {
        dataSynchronization.SynchronizationOccured += DataSynchronizationSynchronizationOccured;
        dataSynchronization.SynchronizationFailed += DataSynchronizationSynchronizationFailed;

        // With no vehicle session the baseline becomes 0 rather than null.
        LastModificationCounter = VehicleSession?.Vehicle.ModificationCounter ?? 0;

        if (!networkState.IsOffline)
        {
            TriggerDataRefreshed(false);
        }

        return Task.CompletedTask;
    }

    public override void Halt()
    {
        dataSynchronization.SynchronizationOccured -= DataSynchronizationSynchronizationOccured;
        dataSynchronization.SynchronizationFailed -= DataSynchronizationSynchronizationFailed;
    }

    public void TriggerDataRefreshed(bool withSynchronization)
    {
        log.Trace("++Trigger");

        // The refresh is posted with fixed arguments before any synchronization, so listeners can
        // show local data first.
        AdvancedEventHandler.PostEvent(DataRefreshed, this, new SynchronizationEventArgs(true, 0));

        if (withSynchronization)
        {
            log.Debug("Synchronize");
            // Synchronization runs in a continuation about one second later, so this method
            // returns without waiting for it.
            Task.Delay(TimeSpan.FromSeconds(1.0))
                .ContinueWith(t => { TriggerSynchronization(); });
        }

        log.Trace("--Trigger");
    }

    public void TriggerSynchronization()
    {
        dataSynchronization.TriggerDataSynchronization(false);
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        AdvancedEventHandler.PostEvent(PropertyChanged, this, new PropertyChangedEventArgs(propertyName));
    }

    private void DataSynchronizationSynchronizationOccured(object sender, SynchronizationEventArgs e)
    {
        log.Debug("DataSynchronizationSynchronizationOccured LoggedIn:" + VehicleSession?.SessionId +
                  " NetworkState:" + networkState.DebugInfo +
                  " PowerInfo:" + device.DebugPowerInfo);
        var doNotify = false;
        var modificationCounter = VehicleSession?.Vehicle.ModificationCounter;
        // For example, a stored counter of 5 and a new counter of 7 notifies, while a new counter
        // of 5 does not. A null counter (no session) notifies only on the very first
        // synchronization.
        if (LastSynchronization == DateTime.MinValue || (modificationCounter.HasValue && modificationCounter != LastModificationCounter))
        {
            doNotify = true;
        }

        // The timestamp and counter are updated on every success even when nothing is posted, so a
        // null counter replaces the stored value.
        LastSynchronization = DateTime.Now;
        LastModificationCounter = modificationCounter;

        if (doNotify)
        {
            AdvancedEventHandler.PostEvent(DataRefreshed, this, e);
        }
    }

    private void DataSynchronizationSynchronizationFailed(object sender, EventArgs e)
    {
        log.Debug("DataSynchronizationSynchronizationFailed LoggedIn:" + VehicleSession?.SessionId +
                  " NetworkState:" + networkState.DebugInfo +
                  " PowerInfo:" + device.DebugPowerInfo);
    }
}
