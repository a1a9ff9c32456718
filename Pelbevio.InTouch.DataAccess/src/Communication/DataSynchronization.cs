/*
 * Runs periodic two-way data synchronization on a named alarm timer. StartAsync registers
 * TimerCallbackAsync under TimerTag, and later StartTimer calls on that tag set when it fires.
 * StartDataSynchronization begins the cycle, and StopDataSynchronization or Halt ends it. Each
 * pass checks the network, sends local changes and downloads server changes through DoSynchAsync,
 * posts a success or failure event, and schedules the next pass. Push update messages and
 * TriggerDataSynchronization set the shared notified handle, so a pass already running repeats
 * once it finishes. Thrown exceptions shorten the next delay using the backoff in
 * InternalTimerCallbackAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Communication
{
	/// <summary>
	/// Responsible for data synchronization.
	/// </summary>
	internal class DataSynchronization : StartableTaskBase, IDataSynchronization, IDisposable
	{
		/// <summary>
		/// Used twice: as the throttle in InternalTimerCallbackAsync, where passes less than 14
		/// seconds apart are skipped, and as the lower bound of the failure backoff.
		/// </summary>
		public const int MinimumSynchronizationIntervalInSeconds = 15;
		/// <summary>
		/// Upper bound of the failure backoff delay.
		/// </summary>
		public const int MaximumSynchronizationIntervalAfterFailInSeconds = 60;

		private const string TimerTag = "DataSynchronizationTimer";

		private const string LastSynchTimePreferenceKey = "19FDB406-D542052A-2C59-441A-A943-63B40C8131B8";

		private static readonly ILog log = LogManager.GetLogger(typeof(DataSynchronization));

		private static readonly SynchronizationEventArgs emptySynchronizationEventArgs = new SynchronizationEventArgs(false, 0);

		private readonly IAlarmProvider alarmProvider;

		private readonly ICommunicationService communication;

		private readonly IPushNotificationManager pushNotificationManager;

		private readonly INetworkState networkState;

		private readonly IDataSynchronizer dataSynchronizer;
		/// <summary>
		/// Supplies the interval that replaces period after each successful pass.
		/// </summary>
		private readonly DataDownloader dataDownloader;

		/// <summary>
		/// Set by TriggerDataSynchronization and reset before each pass in TimerCallbackAsync.
		/// While it is set, further triggers are skipped.
		/// </summary>
		private readonly EventWaitHandle notified = new ManualResetEvent(false);

		/// <summary>
		/// Defaults to one minute until the first successful pass replaces it with the downloader's
		/// interval.
		/// </summary>
		private TimeSpan period = TimeSpan.FromMinutes(1);

		private DateTimeOffset lastSynch;

		private bool synchStarted;

		/// <summary>
		/// Drives the backoff. It is cleared after any pass that ends without an exception,
		/// including one where the connection check failed.
		/// </summary>
		private int consecutiveSynchronizationFails;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSynchronization"/> class.
		/// </summary>
		/// <param name="pushNotificationManager">The push manager.</param>
		/// <param name="alarmProvider">The alarm provider.</param>
		/// <param name="communication">The communication service.</param>
		/// <param name="networkState">The network state.</param>
		/// <param name="dataSynchronizer">Send data for synchronization to server.</param>
		/// <param name="dataDownloader">Download data changes from server and apply to local storage.</param>
		public DataSynchronization(
			IPushNotificationManager pushNotificationManager,
			IAlarmProvider alarmProvider,
			ICommunicationService communication,
			INetworkState networkState,
			IDataSynchronizer dataSynchronizer,
			DataDownloader dataDownloader)
		{
			this.pushNotificationManager = pushNotificationManager;
			this.alarmProvider = alarmProvider;
			this.communication = communication;
			this.networkState = networkState;
			this.dataSynchronizer = dataSynchronizer;
			this.dataDownloader = dataDownloader;
		}

		/// <summary>
		/// Event for synchronization occurs successful. <see cref="SynchronizationEventArgs"/> as parameter.
		/// </summary>
		public event EventHandler<SynchronizationEventArgs> SynchronizationOccured;

		/// <summary>
		/// Event for synchronization occurs unsuccessful. <see cref="SynchronizationEventArgs"/> as parameter.
		/// </summary>
		public event EventHandler<SynchronizationEventArgs> SynchronizationFailed;

		/// <summary>
		/// Gets or sets the sync period.
		/// </summary>
		public TimeSpan SynchronizationInterval
		{
			get
			{
				return this.period;
			}

			private set
			{
				// Setting an equal value does nothing. A new value restarts the timer only while
				// synchronization is running.
				if (this.period != value)
				{
					this.period = value;

					if (this.synchStarted)
					{
						this.alarmProvider.StartTimer(TimerTag, this.lastSynch - DateTimeOffset.Now, this.period);
					}
				}
			}
		}

		/// <summary>
		/// Starts data synchronization.
		/// </summary>
		public void StartDataSynchronization()
		{
			if (!this.synchStarted)
			{
				log.Info($"Starting data synchronization {this.period}");
				this.synchStarted = true;

				// initial delay to download whole database again.
				this.dataDownloader.ForceDownload();

				this.lastSynch = DateTimeOffset.Now;
				// The first pass fires after five seconds, then repeats every period.
				this.alarmProvider.StartTimer(TimerTag, TimeSpan.FromSeconds(5), this.period);
			}
			else
			{
				// If synchronization is already running, a second start requests an immediate pass
				// instead.
				this.TriggerDataSynchronization();
			}
		}

		/// <summary>
		/// Stops data synchronization.
		/// </summary>
		public void StopDataSynchronization()
		{
			if (this.synchStarted)
			{
				this.synchStarted = false;
				// Clears the downloaded data and posts an empty success event (no new data, zero
				// records) after the timer is reset.
				this.dataDownloader.ClearData();

				this.alarmProvider.StartTimer(TimerTag, TimeSpan.Zero, TimeSpan.Zero);

				this.OnSynchronizationOccured(new SynchronizationEventArgs(false, 0));
				log.Info("Data synchronization stopped.");
			}
			else
			{
				log.Debug("StopDataSynchronization not started.");
			}
		}

		public void TriggerDataSynchronization(bool force = false)
		{
			if (!this.synchStarted)
			{
				return;
			}

			// WaitOne(0) only tests the handle without blocking. If a trigger is already pending,
			// this call adds nothing.
			if (!this.notified.WaitOne(0))
			{
				log.Debug($"TriggerDataSynchronization extra trigger send {force}");

				this.notified.Set();

				if (force)
				{
					this.dataDownloader.ForceDownload();
				}

				// trigger synchronization.
				if (this.synchStarted)
				{
					// Runs on the thread pool and restarts the timer with zero delay, so the
					// callback fires at once.
					Task.Run(() => this.alarmProvider.StartTimer(TimerTag, TimeSpan.Zero, this.period));
				}
			}
			else
			{
				log.Debug("TriggerDataSynchronization extra trigger skipped");
			}
		}

		public override Task StartAsync()
		{
			// Marking the link as poor makes the first DoSynchAsync call download before it sends.
			this.communication.PoorQuality = true;
			this.pushNotificationManager.MessageReceived += this.PushNotificationManagerMessageReceived;
			this.alarmProvider?.CreateTimer(
				async (CancellationToken token) => await this.TimerCallbackAsync(token),
				TimerTag,
				null,
				TimeSpan.FromMinutes(8));
			return Task.CompletedTask;
		}

		public override void Halt()
		{
			log.Debug("Halt: Shutdown synchronization gracefully.");
			this.alarmProvider.RelaseTimer(TimerTag);
			this.SynchronizationOccured = null;
			this.SynchronizationFailed = null;
			this.synchStarted = false;
			this.pushNotificationManager.MessageReceived -= this.PushNotificationManagerMessageReceived;
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		public void Dispose()
		{
			this.notified?.Dispose();
		}

		/// <summary>
		/// Raises event on data synchronization occured.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage(
			"Microsoft.Design",
			"CA1062:Validate arguments of public methods",
			Justification = "Is private method")]
		protected internal void OnSynchronizationOccured(SynchronizationEventArgs e)
		{
			log.Info("OnSynchronizationOccured");

			AdvancedEventHandler.PostEvent(this.SynchronizationOccured, this, e);
		}

		/// <summary>
		/// Method occurs when data synchronization failed.
		/// </summary>
		/// <param name="e">Event argument.</param>
		protected void OnSynchronizationFailed(SynchronizationEventArgs e)
		{
			log.Info("OnSynchronizationFailed.");
			AdvancedEventHandler.PostEvent(this.SynchronizationFailed, this, e);
		}

		private async Task TimerCallbackAsync(CancellationToken token)
		{
			try
			{
				// The wake lock is held for every pass of the loop and released in finally, even
				// if a pass throws.
				this.alarmProvider.WakeLock(TimerTag);

				do
				{
					this.notified.Reset();
					await this.InternalTimerCallbackAsync(token);
				}
				while (this.notified.WaitOne(0));
			}
			finally
			{
				this.alarmProvider.WakeUnlock(TimerTag);
			}
		}

		private async Task InternalTimerCallbackAsync(CancellationToken token)
		{
			var now = DateTimeOffset.Now.DateTime;

			// Returns DateTime.MinValue if no pass has been recorded, so the throttle below never
			// blocks the first pass.
			var lastSynchTime = AppPreferences.Get(LastSynchTimePreferenceKey, DateTime.MinValue);
			TimeSpan nextPeriod = this.period;

			log.Debug($"TimerCallback - Synchronization started. Poor quality: {this.communication.PoorQuality}, Next period: {nextPeriod}");

			try
			{
				if (!this.synchStarted)
				{
					log.Error("Synchronization not started. Application not logged in.");
					// Returning early skips the reset of the failure count, but finally still
					// runs.
					return;
				}

				var interval = now - lastSynchTime;

				// Math.Abs also blocks passes when the stored time lies ahead of the clock.
				if (Math.Abs(interval.TotalSeconds) < MinimumSynchronizationIntervalInSeconds - 1)
				{
					log.Warn("Too many synchronization trials.");
					return;
				}

				// The time is saved before any network work, so a failed pass still counts toward
				// the throttle.
				AppPreferences.Save(LastSynchTimePreferenceKey, now);

				bool succeed = !this.networkState.IsOffline;
				if (succeed)
				{
					succeed = await this.communication.CheckConnectionAsync(token);
				}

				if (succeed)
				{
					var (recordSent, newData) = await this.DoSynchAsync(token);

					// If files are still queued after the first round, one more round runs and its
					// counts are added.
					if (this.dataSynchronizer.AnyFileToSync())
					{
						(int sent, bool updated) = await this.DoSynchAsync(token);
						recordSent += sent;
						newData |= updated;
					}

					// Goes through the property setter, which may restart the timer before finally
					// does so again.
					this.SynchronizationInterval = interval = this.dataDownloader.SynchronizationInterval;
					nextPeriod = interval;

					this.OnSynchronizationOccured(new SynchronizationEventArgs(newData, recordSent));
				}
				else
				{
					log.Debug("Connection failed");
					this.OnSynchronizationFailed(emptySynchronizationEventArgs);
				}

				this.consecutiveSynchronizationFails = 0;
			}
			catch (Exception connectionException)
			{
				this.consecutiveSynchronizationFails++;
				// The delay is a quarter of the period times the failure count, kept between 15
				// and 60 seconds. With a 60 s period, one failure gives 15 s, three give 45 s, and
				// five would give 75 s, capped at 60 s.
				nextPeriod = TimeSpan.FromSeconds(
					  Math.Min(
						  Math.Max(
							  MinimumSynchronizationIntervalInSeconds,
							  (int)((nextPeriod.TotalSeconds / 4) * this.consecutiveSynchronizationFails)),
						  MaximumSynchronizationIntervalAfterFailInSeconds));

				log.Error("Exception occurred during synchronization", connectionException);
				this.OnSynchronizationFailed(emptySynchronizationEventArgs);
			}
			finally
			{
				this.lastSynch = DateTimeOffset.Now;
				log.Debug($"TimerCallback - Synchronization finished. Poor quality: {this.communication.PoorQuality}, Next period: {nextPeriod}");

				if (this.synchStarted)
				{
					// Only reschedules while synchronization is still running, so a stop during
					// the pass leaves the timer as StopDataSynchronization set it.
					this.alarmProvider.StartTimer(TimerTag, nextPeriod, nextPeriod);
				}
			}
		}

		private async Task<Tuple<int, bool>> DoSynchAsync(CancellationToken token)
		{
			// When the link is poor, downloading runs before sending. Otherwise sending runs
			// first. The flag is cleared in both cases, so later calls always send first.
			bool wasPoorQuality = this.communication.PoorQuality;
			int recordSent = 0;

			if (!this.communication.PoorQuality)
			{
				recordSent += await this.dataSynchronizer.LaunchSynchJobsAsync(token);
			}

			this.communication.PoorQuality = false;

			bool newData = await this.dataDownloader.CheckNewDataAsync();

			if (wasPoorQuality)
			{
				recordSent += await this.dataSynchronizer.LaunchSynchJobsAsync(token);
			}

			return Tuple.Create(recordSent, newData);
		}

		private void PushNotificationManagerMessageReceived(object sender, ValueEventArgs<IPushMessage> args)
		{
			if (args.Value.Type == PushMessageType.Update)
			{
				// we ignore old messages
				var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				// SentTime is compared in Unix milliseconds. Only update messages sent within the
				// last 60 seconds force a download and pass.
				if (now < args.Value.SentTime + 60000)
				{
					this.TriggerDataSynchronization(true);
				}
			}
		}
	}
}
