/*
 * The provider subscribes to the listener in its constructor and republishes its events with
 * itself as sender. It stores the latest position and state, so a reader can ask for them between
 * events. Position stays null until the first fix and is cleared when GPS is disabled; GpsState
 * starts at the enum's default. StartAsync, Halt and Restart drive the listener's Start and Halt,
 * and SetUpdateInterval keeps a per-tag interval table whose smallest value becomes the listener's
 * interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.Mobile.Common.Android
{
    /// <summary>
    /// The app's GPS: positions and states of the platform's position listener, which listens at the shortest
    /// interval any requester asked for.
    /// </summary>
    internal sealed class GpsProvider : StartableTaskBase, IGps
    {
        private readonly IPositionListener positionListener;
        /// <summary>
        /// One interval per tag. Setting a tag again replaces its value, so one requester can lower
        /// or raise its own interval. No entry is ever removed here, so the smallest interval any
        /// tag still holds stays in force.
        /// </summary>
        private readonly Dictionary<string, TimeSpan> intervals = new Dictionary<string, TimeSpan>();

        public GpsProvider(IPositionListener positionListener)
        {
            this.positionListener = positionListener;
            // Subscribing here, before StartAsync, means the state that Start raises on the
            // listener is already caught and stored.
            positionListener.PositionChanged += this.OnPositionChanged;
            positionListener.GpsStateChanged += this.OnGpsStateChanged;
        }

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public event EventHandler<GpsStateChangedEventArgs> GpsStateChanged;

        public IGpsPosition Position { get; private set; }

        public GpsState GpsState { get; private set; }

        /// <summary>
        /// The listener reports false while it is not listening, even when the GPS provider itself
        /// is on.
        /// </summary>
        public bool IsEnabled => this.positionListener.IsEnabled;

        public override Task StartAsync()
        {
            // Start does nothing if the listener is already listening, so calling StartAsync twice
            // is harmless.
            this.positionListener.Start();
            return Task.CompletedTask;
        }

        public override void Halt() => this.positionListener.Halt();

        public void Restart()
        {
            // Halt raises MonitoringStopped, then Start raises a fresh PositionUnavailable or
            // Disabled state. If the listener was not listening, Halt does nothing and only Start
            // takes effect.
            this.positionListener.Halt();
            this.positionListener.Start();
        }

        public void SetUpdateInterval(TimeSpan updateInterval, string tag)
        {
            // The lock keeps the table and the listener's interval consistent when tags are set
            // from several threads.
            lock (this.intervals)
            {
                this.intervals[tag] = updateInterval;
                // Example: tags "a" at 30 s and "b" at 5 s give 5 s; setting "b" to 60 s then
                // gives 30 s. Setting MinimumInterval renews the platform request at once while
                // listening. The table is never empty here, because the entry was just added, so
                // Min has a value.
                this.positionListener.MinimumInterval = this.intervals.Values.Min();
            }
        }

        private void OnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Stored before raising the event, so a handler that reads Position sees the new
            // value.
            this.Position = e.Position;
            this.PositionChanged?.Invoke(this, e);
        }

        private void OnGpsStateChanged(object sender, GpsStateChangedEventArgs e)
        {
            this.GpsState = e.GpsState;
            // A GPS that is switched off has no position.
            if (e.GpsState == GpsState.Disabled)
            {
                this.Position = null;
            }

            // The event is raised after Position is cleared, so a handler sees no stale position
            // with the Disabled state.
            this.GpsStateChanged?.Invoke(this, e);
        }
    }
}
