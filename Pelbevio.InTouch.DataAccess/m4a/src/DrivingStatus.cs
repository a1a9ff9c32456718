/*
 * Tracks the vehicle's current driving state and its timestamp, and notifies DrivingStateChanged
 * subscribers when the state is set. SetCurrentDrivingState reacts only to a real change and also
 * records a driving period row in the database. InitDrivingState assigns the state and notifies
 * every time, without comparing or writing anything to the database.
 */
using System;
using System.Linq;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.DataAccess
{
	internal class DrivingStatus : IDrivingStatus, IDisposable
	{
		private readonly IDatabase database;

		public DrivingStatus(IDatabase database)
		{
			this.database = database;
		}

		private DrivingState drivingState;
		private DateTime drivingTimestamp;

		public event EventHandler<DrivingStateEventArgs> DrivingStateChanged;

		public DrivingState CurrentDrivingState
		{
			get { return drivingState; }
		}

		public DateTime Timestamp
		{
			get { return drivingTimestamp; }
		}

		/// <summary>
		/// Repeating the current state does nothing: the timestamp keeps the value from the first
		/// call, and no event or row is produced.
		/// </summary>
		public void SetCurrentDrivingState(DrivingState newDrivingState, DateTime timestamp)
		{
			if (drivingState != newDrivingState)
			{
				drivingState = newDrivingState;
				drivingTimestamp = timestamp;

				LogStateChange();

				var ea = new DrivingStateEventArgs(drivingState, drivingTimestamp);
				OnDrivingStateChanged(ea);
			}
		}

		/// <summary>
		/// Unlike SetCurrentDrivingState, raises the event even when the state is unchanged, and
		/// never logs a driving period.
		/// </summary>
		public void InitDrivingState(DrivingState newDrivingState, DateTime timestamp)
		{
			drivingState = newDrivingState;
			drivingTimestamp = timestamp;

			var ea = new DrivingStateEventArgs(drivingState, drivingTimestamp);
			OnDrivingStateChanged(ea);
		}

		void IDisposable.Dispose()
		{
			DrivingStateChanged = null;
			GC.SuppressFinalize(this);
		}

		protected virtual void OnDrivingStateChanged(DrivingStateEventArgs ea)
		{
			// Copying the delegate to a local first means a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			EventHandler<DrivingStateEventArgs> handler = this.DrivingStateChanged;
			if (handler != null)
				handler(this, ea);
		}

		private void LogStateChange()
		{
			// Rows are added only once at least one configuration entry exists; before that,
			// changes just update memory and raise the event.
			if (database.ConfigurationSet.Any())
			{
				var drivingPeriod = database.DrivingPeriodSet.Create();
				drivingPeriod.Timestamp = drivingTimestamp;
				drivingPeriod.Status = drivingState;
				database.DrivingPeriodSet.Add(drivingPeriod);
			}
		}
	}
}
