using System;
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// UI dialog that offers the user a selection of different functions relating to the currently selected station.
    /// </summary>
    public interface IFunctionsDialogInteraction
    {
        /// <summary>
        /// When an entry from the list of functions is clicked.
        /// </summary>
        event EventHandler<FunctionsDialogEventArgs> FunctionsItemRequest;

        /// <summary>
        /// For reception of the result data.
        /// </summary>
        event EventHandler<FunctionsDialogEventArgs> FunctionsItemResult;

        /// <summary>
        /// Displays the dialog to the user.
        /// </summary>
        /// <param name="visibleItems">Contains the possible subitems that should be shown depending on station type.</param>
        /// <param name="reportName">Gets or sets the name of the report to show</param>
        void ShowFunctions(IList<FunctionsDialogRequestCode> visibleItems, string reportName);

        /// <summary>
        /// Opens the gallery application.
        /// </summary>
        void OpenGallery();

        /// <summary>
        /// Tells whether the system camera should be used instead of our own camera implementation.
        /// </summary>
        bool UseSystemCamera();

        /// <summary>
        /// Starts the camera.
        /// </summary>
        void StartCamera(IFile file);

        /// <summary>
        /// The saved file should be scanned (Android) or the file system should be refreshed (Windows Phone 8.x).
        /// </summary>
        /// <param name="file">The file that should be scanned.</param>
        void ScanFile(IFile file);

        /// <summary>
        /// Check if camera is available.
        /// </summary>
        /// <returns>True if camera is available.</returns>
        bool CheckCamera();
    }
}
