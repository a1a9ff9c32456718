/*
 * Tracks a press-and-hold recording gesture on an AudioRecordingButton.
 * SetupRecordingFingerPosition records the first touch point and starts a one-shot timer; after
 * the long-click time it raises RecordingStarted with the button to weakly held handlers. Start
 * marks recording as active. The two move checks compare the current finger position with the
 * stored start: moving up locks recording, and moving left cancels it, which also stops it. Stop
 * ends recording and disables the timer.
 */
using System;
using System.Threading;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Effects.Touch
{
    internal class RecordingAudioTouchRecognizer : IDisposable
    {
        #region Private constants
        /// <summary>
        /// Upward travel from the first touch that must be exceeded to lock recording. The units
        /// are those of the points passed in; the left-travel border below works the same way.
        /// </summary>
        private const int LockRecordingYPositionBorder = 90;
        private const int CancelRecordingXPositionBorder = 100;
        private const int LongClickTime = 1200;
        #endregion

        #region Private fields & properties
        /// <summary>
        /// Holds RecordingStarted handlers weakly, so subscribing does not keep the subscriber
        /// alive through this recognizer.
        /// </summary>
        private readonly Xamarin.CommunityToolkit.Helpers.DelegateWeakEventManager delegateWeakEventManager = new Xamarin.CommunityToolkit.Helpers.DelegateWeakEventManager();

        private double recordingStartAtPositionX;
        private double recordingStartAtPositionY;
        private bool longPressMovedLeft;
        private Timer longClickTimer;
        private AudioRecordingButton button;

        private Pelbevio.Mobile.Contracts.Logger.ILog Log { get; } = Pelbevio.Mobile.Common.Logger.LogManager.GetLogger(typeof(RecordingAudioTouchRecognizer));
        #endregion

        #region Public events
        public event RecordingEvent RecordingStarted
        {
            add => this.delegateWeakEventManager.AddEventHandler(value);
            remove => this.delegateWeakEventManager.RemoveEventHandler(value);
        }

        public delegate void RecordingEvent(object sender, AudioRecordingButton args);
        #endregion

        #region Public properties
        public bool RecordingAudioOnLock { get; private set; }

        public bool IsRecording { get; private set; }
        #endregion

        #region Public methods
        public void SetupRecordingFingerPosition(AudioRecordingButton audioButton, Point firstTouchPoint)
        {
            this.recordingStartAtPositionX = firstTouchPoint.X;
            this.recordingStartAtPositionY = firstTouchPoint.Y;
            this.button = audioButton;
            // Fires once after 1200 ms, because the period is Infinite. The callback runs on a
            // thread-pool thread, so RecordingStarted handlers run off the UI thread.
            this.longClickTimer = new Timer(RecordStarted, audioButton, LongClickTime, Timeout.Infinite);
            this.Log.Debug($"SetupRecordingFingerPosition X:{this.recordingStartAtPositionX} Y:{this.recordingStartAtPositionY}.");
        }

        public void Start()
        {
            this.IsRecording = true;
            this.longPressMovedLeft = false;
            this.RecordingAudioOnLock = false;
            this.Log.Debug("Start audio recording");
        }

        public void Stop()
        {
            if (this.IsRecording)
            {
                this.IsRecording = false;
                this.Log.Debug("Stop audio recording");
            }

            // Runs even when not recording, so a release before 1200 ms keeps RecordingStarted
            // from firing.
            this.StopTimer();
        }

        // Return true when touch redcognizer detected sufficient locking gesture (touch move to top)
        public bool TouchMovedToLockAudioRecording(double yPosition)
        {
            // Recomputed on every move, so moving back down clears the lock. Example: a start Y of
            // 500 and a current Y of 400 give 100 > 90, which locks; at Y 410 the difference is 90
            // and it does not lock.
            this.RecordingAudioOnLock = this.recordingStartAtPositionY - yPosition > LockRecordingYPositionBorder;
            return this.RecordingAudioOnLock;
        }

        // Return true when audio button should be canceled (moved left)
        public bool TouchMovedToCancelAudioRecording(double xPosition)
        {
            // Example: a start X of 300 and a current X of 180 give 120 > 100, so recording stops.
            // A difference of exactly 100 does not cancel.
            this.longPressMovedLeft = this.recordingStartAtPositionX - xPosition > CancelRecordingXPositionBorder;
            if (this.longPressMovedLeft)
            {
                this.Stop();
            }

            return this.longPressMovedLeft;
        }

        public bool IsRecordingAudioWhileTouch()
        {
            return this.IsRecording && !this.RecordingAudioOnLock;
        }

        public void Dispose()
        {
            this.longClickTimer?.Dispose();
        }

        private void RecordStarted(object state)
        {
            // The name must match the event's name so the weak event manager finds its handlers.
            // The button stored at setup is passed as the argument, not the timer state.
            this.delegateWeakEventManager.HandleEvent(this, this.button, nameof(this.RecordingStarted));
            this.StopTimer();
        }

        private void StopTimer()
        {
            // Disables the timer without disposing it, so Dispose is still needed. Before setup
            // the timer is null and this does nothing.
            this.longClickTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }
        #endregion
    }
}
