using System;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the UI dialog for camera interaction (own camera dialog).
    /// </summary>
    public interface ICameraInteraction : ILocalStringProvider
    {
        /// <summary>
        /// Gets fired when the user requested to save the picture (yes/no)
        /// </summary>
        event EventHandler<FunctionsDialogEventArgs> SavePictureRequest;

        /// <summary>
        /// The saved file should be scanned (Android) or the file system should be refreshed (Windows Phone 8.x) (done automatically be external camera dialog).
        /// </summary>
        /// <param name="file">The file to be scanned.</param>
        void ScanFile(IFile file);
    }
}
