using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Runtime;
using Java.Lang;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.Mobile.Forms.Service
{
    /// <summary>
    /// Class that handles a media scanner connection.
    /// </summary>
    public class MediaScanner : Java.Lang.Object, IMediaScanner, MediaScannerConnection.IMediaScannerConnectionClient, MediaScannerConnection.IOnScanCompletedListener
    {
        /// <summary>
        /// Declared the default image type.
        /// </summary>
        private const string ImageType = "image/*";

        /// <summary>
        /// The connection that is used to handle the connection.
        /// </summary>
        private readonly MediaScannerConnection connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaScanner"/> class.
        /// </summary>
        public MediaScanner()
        {
            // Connecting in the constructor means each instance holds its own scanner connection.
            this.connection = new MediaScannerConnection(Application.Context, this);
            this.connection.Connect();
        }

        /// <summary>
        /// Occurs when the scan is completed.
        /// </summary>
        public event EventHandler<ScanCompletedEventArgs> ScanCompleted;

        /// <summary>
        /// Scan a file in the system.
        /// </summary>
        /// <param name="path">The path with filename and extension.</param>
        public void ScanFile(string path)
        {
            // Every file is scanned with the image type, whatever its extension. Calls made before
            // the connection is up are not queued here.
            this.connection.ScanFile(path, ImageType);
        }

        /// <summary>
        /// Called when the media scanner is connected with the system.
        /// </summary>
        public void OnMediaScannerConnected()
        {
            // Not Used
        }

        /// <summary>
        /// Called when the scanning is complete.
        /// </summary>
        /// <param name="path">The path that is complste.</param>
        /// <param name="uri">The uri from the scanned file.</param>
        public void OnScanCompleted(string path, Android.Net.Uri uri)
        {
            // The uri can be null when a scan fails, and a null uri string is then passed on.
            this.OnScanCompleted(new ScanCompletedEventArgs(path, uri?.ToString()));
        }

        /// <summary>
        /// Method that is used to raise the <c>ScanCompleted</c> event.
        /// </summary>
        /// <param name="e">Arguments for the event.</param>
        protected virtual void OnScanCompleted(ScanCompletedEventArgs e)
        {
            EventHandler<ScanCompletedEventArgs> handler = this.ScanCompleted;
            // Copying the handler to a local first keeps an unsubscribe on another thread from
            // nulling it between the check and the call.
            if (handler != null) handler(this, e);
        }
    }
}
