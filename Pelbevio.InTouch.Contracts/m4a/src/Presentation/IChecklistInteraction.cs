using System;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the checklist dialog
    /// </summary>
    public interface IChecklistInteraction
    {
        /// <summary>
        /// Fired when the checklist should be saved. True = checklist is complete
        /// </summary>
        event EventHandler<ValueEventArgs<bool>> SaveData;

        /// <summary>
        /// Fired when the signature dialog should be opened. ItemNumber is the number of the corresponding checklist line.
        /// </summary>
        event EventHandler<ValueEventArgs<long>> SignatureRequest;

        /// <summary>
        /// Fired when the camera dialog should be opened. ItemNumber is the number of the corresponding checklist line.
        /// </summary>
        event EventHandler<ValueEventArgs<long>> TakePictureRequest;

        /// <summary>
        /// Fired when the gallery dialog should be opened. ItemNumber is the number of the corresponding checklist line.
        /// </summary>
        event EventHandler<ValueEventArgs<long>> OpenGalleryRequest;

        /// <summary>
        /// Checklist that should be filled out.
        /// </summary>
        IChecklist ChecklistDefinition { get; set; }

        /// <summary>
        /// Checklist values that will be set by the dialog.
        /// </summary>
        IChecklistStorage Storage { get; set; }

        /// <summary>
        /// Shows the checklist interaction (Android)
        /// </summary>
        void Show();

        /// <summary>
        /// Starts the camera/signature interaction that is requested by the checklist interaction
        /// </summary>
        /// <param name="file">The file that should be filled (either picture or signature).</param>
        /// <param name="itemNumber">ItemNumber that corresponds to the checklist row.</param>
        /// <param name="requestCode">The requested dialog (either camera or signature).</param>
        void StartCameraInteraction(IFile file, long itemNumber, int requestCode);

        /// <summary>
        /// Gets the information about the last camera/signature request.
        /// </summary>
        /// <param name="requestCode">The requested dialog (either camera or signature).</param>
        /// <param name="itemNumber">ItemNumber that corresponds to the checklist row.</param>
        /// <param name="fileGuid">The file guid for the record that was used in the last request</param>
        void GetLastCallParams(int requestCode, out long itemNumber, out Guid? fileGuid);

        /// <summary>
        /// Updates the checklist.
        /// </summary>
        void Update();

        /// <summary>
        /// Gets or sets whether the save button is enabled.
        /// </summary>
        bool CanSend { get; set; }
    }
}
