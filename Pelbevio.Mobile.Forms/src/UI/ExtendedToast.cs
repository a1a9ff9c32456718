using System;
using System.Threading;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Pelbevio.Mobile.Forms.UI
{
	/// <summary>
	/// The Extended toast sample.
	/// </summary>
	public class ExtendedToast : Toast
	{
		private bool visible;
		private bool show;
		private Timer timer;

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.ExtendedToast"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public ExtendedToast(Context context)
			: base(context)
		{
			Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.ExtendedToast"/> class.
		/// </summary>
		/// <param name="javaReference">Java reference.</param>
		/// <param name="transfer">Transfer.</param>
		protected ExtendedToast(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Initialize();
		}

        /// <summary>
        /// Changes how this Toast is shown.
        /// </summary>
        public override void Show()
		{
			// The base Show runs on every call, including the repeat calls made by the timer.
			base.Show();

			// Fix this, because implementation calls "Show()" in an internal timer.
			if (visible)
			{
				// Timer ticks call Show again, so returning here keeps the period from being reset
				// to zero on each tick.
				return;
			}

			visible = true;
			show = true;
			// The first tick fires at once, and later ticks re-show the toast every 2000 ms until
			// Cancel.
			timer.Change(0, 2000);
		}

        /// <summary>
        /// Cancel this toast display.
        /// </summary>
        public override void Cancel()
        {
            StopTimer();
            base.Cancel();
        }

        /// <summary>
        /// Initialize instance.
        /// </summary>
        private void Initialize()
		{
			timer = new Timer(OnTimer);
			StopTimer();
		}

        /// <summary>
        /// Stop the timer.
        /// </summary>
        private void StopTimer()
		{
			show = false;
			// An infinite due time stops the ticks. The visible flag is not reset, so after Cancel
			// a later Show does not restart the timer.
			timer.Change(Timeout.Infinite, 2000);
		}

        /// <summary>
        /// Called on timer.
        /// </summary>
        /// <param name="state">State.</param>
        private void OnTimer(object state)
		{
			// Ticks run on a thread-pool thread, not the UI thread.
			if (show)
			{
				Show();
			}
		}
	}
}
