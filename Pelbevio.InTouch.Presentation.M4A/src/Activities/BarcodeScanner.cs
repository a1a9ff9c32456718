using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Presentation.Common;
using ZXing;
using ZXing.Mobile;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// Wrapper for barcode scanner that utilized ZXing.
    /// </summary>
    public class BarcodeScanner : MobileBarcodeScanner
    {
        /// <summary>
        /// The action to perform on result.
        /// </summary>
        private Action<Result> scanHandler;

        /// <summary>
        /// Title.
        /// </summary>
        private readonly TextView titleView;

        /// <summary>
        /// Lower message text
        /// </summary>
        private readonly TextView messageView;

        /// <summary>
        /// View with code from result
        /// </summary>
        private readonly TextView codeView;

        /// <summary>
        /// OK button.
        /// </summary>
        private readonly View okButton;

        /// <summary>
        /// Initializes custum overlay.
        /// </summary>
        /// <param name="parent">Parent.</param>
        public BarcodeScanner(Context parent)
        {
            // Must be set before CustomOverlay is assigned and scanning starts, otherwise ZXing
            // shows its default overlay instead.
            UseCustomOverlay = true;
            // Inflated without a parent because ZXing attaches the overlay itself when the scan
            // view is shown.
            var root = Android.Views.LayoutInflater.FromContext(parent).Inflate(
                Resource.Layout.Barcode, null);
            var flashButton = root.FindViewById<Android.Widget.Button>(
                 Resource.Id.Barcode_Flash);
            titleView = root.FindViewById<TextView>(
                Resource.Id.Barcode_Title);
            messageView = root.FindViewById<TextView>(
                Resource.Id.Barcode_Message);
            codeView = root.FindViewById<TextView>(
                Resource.Id.Barcode_Code);
            var cancelButton = root.FindViewById<View>(
                Resource.Id.Barcode_Cancel);
            okButton = root.FindViewById<View>(
                Resource.Id.Barcode_OK);

            flashButton.Click += (sender, args) => ToggleTorch();
            // Tapping the shown code dismisses it and restarts analysis, which OnScanResult paused
            // for the current result.
            codeView.Click += (sender, args) =>
            {
                ResumeAnalysis();
                codeView.Visibility = Android.Views.ViewStates.Invisible;
            };
            // Cancel only raises the event; stopping the scanner is left to the subscriber, which
            // can call Cancel.
            cancelButton.Click += (sender, args) =>
            {
                if (CancelPressed != null)
                {
                    CancelPressed(sender, args);
                }
            };
            okButton.Click += (sender, args) =>
            {
                if (OkPressed != null)
                {
                    OkPressed(sender, args);
                }
            };

            CustomOverlay = root;
        }

        /// <summary>
        /// Occours when cancel button is pressed.
        /// </summary>
        public event EventHandler CancelPressed;

        /// <summary>
        /// Occours when ok button pressed.
        /// </summary>
        public event EventHandler OkPressed;

        /// <summary>
        /// Update overlay.
        /// </summary>
        /// <param name="title">Title text.</param>
        /// <param name="message">Message text.</param>
        /// <param name="code">Scanned code text.</param>
        /// <param name="okEnabled">True to enable ok button.</param>
        public void UpdateView(string title, string message, string code, bool okEnabled)
        {
            // A null title or message keeps the previous text, so callers can update one field
            // alone.
            if (null != title)
            {
                titleView.Text = title;
            }

            if (null != message)
            {
                messageView.Text = message;
            }

            // A null code hides the code view, unlike title and message, which keep their text.
            if (null != code)
            {
                codeView.Text = code;
                codeView.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                codeView.Visibility = Android.Views.ViewStates.Invisible;
            }

            okButton.Enabled = okEnabled;
        }

        /// <summary>
        /// Scan barcode(s) until cancelled.
        /// </summary>
        /// <param name="handler">Callback action, invoked for each scan result.</param>
        public new void ScanContinuously(Action<Result> handler)
        {
            // The handler is kept in a field so Cancel can clear it; a result arriving after
            // cancel is then ignored.
            scanHandler = handler;
            base.ScanContinuously(OnScanResult);
        }

        /// <summary>
        /// Cancel all further scanning.
        /// </summary>
        public new void Cancel()
        {
            scanHandler = null;
            base.Cancel();
        }

        /// <summary>
        /// Pauses, shows action to perform with code, resumes on end.
        /// </summary>
        /// <param name="result">Scanned result.</param>
        private void OnScanResult(Result result)
        {
            // Analysis is paused before the handler runs so no further results arrive while the
            // user acts on this one; it resumes only when the code view is tapped.
            PauseAnalysis();
            if (scanHandler != null)
            {
                scanHandler(result);
            }
        }
    }
}
