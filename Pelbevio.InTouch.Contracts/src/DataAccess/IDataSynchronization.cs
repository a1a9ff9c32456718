/*
 * Controls synchronization through start, stop and trigger calls, exposes an interval, and reports
 * outcomes through separate occurred and failed events.
 */
using System;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IDataSynchronization : IStartableTask
	{
        event EventHandler<SynchronizationEventArgs> SynchronizationOccured;

        event EventHandler<SynchronizationEventArgs> SynchronizationFailed;

		TimeSpan SynchronizationInterval { get; }

		void StartDataSynchronization();
		void StopDataSynchronization();
		void TriggerDataSynchronization( bool force = false );
	}
}
