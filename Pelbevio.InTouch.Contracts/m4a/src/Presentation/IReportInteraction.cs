using System;
using Pelbevio.InTouch.Contracts.DataAccess;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the report dialog.
    /// </summary>
    public interface IReportInteraction : ILocalStringProvider
    {
        /// <summary>
        /// Gets fired when the user requested to embed a report into the solo report.
        /// </summary>
        event EventHandler<FunctionsDialogEventArgs> SendReportRequest;

        /// <summary>
        /// Fired when the user requested to take a picture using the camera.
        /// </summary>
        event EventHandler<string> TakePictureRequest;

        /// <summary>
        /// Loads the proper URL in the webview
        /// </summary>
        /// <param name="loadUrl">The url to be loaded.</param>
        /// <param name="reportStorage">Report storage to load some extra parameters from.</param>
        void LoadPage(string loadUrl, IReportStorage reportStorage);

        /// <summary>
        /// Sets the path of the taken picture to the correct route in the web view
        /// </summary>
        /// <param name="id">Id of the picture.</param>
        /// <param name="outPath">File path in the outbox path.</param>
        void HandleCameraData(string id, string outPath);

        /// <summary>
        /// Sets the file received from gallery in the webview.
        /// </summary>
        /// <param name="uri">The path of the file received from the gallery.</param>
        void HandleGalleryFile(string uri);
    }
}
