/*
 * Holds one attachment file for display and lets the user open or delete it. UpdateAsync takes an
 * IFile and sets the file, its transmission status and a thumbnail from the context's thumbnail
 * service, in that order. Subclasses supply SaveAttachmentAsync and IsReadOnly. Revert deletes the
 * current file, shows its Parent through UpdateAsync and raises AttachmentChanged. The tap command
 * sends PDF files to the PDF viewer and other files to the attachment viewer with the containing
 * collection. The remove command deletes the file first and then takes this view model out of the
 * collection on the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.Mobile.Contracts;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// Base of the stop, message and checklist attachments: one file with its thumbnail and
    /// transmission status.
    /// </summary>
    public abstract class AttachmentViewModel : ViewModelBase, IAttachmentViewModel
    {
        private IFile file;

        private ImageSource thumbnail;

        private TransmissionStatus transmissionStatus;

        protected AttachmentViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            // The parameter is the collection the thumbnail is shown in.
            this.AttachmentTappedCommand = new CustomCommand(this.ExecuteAttachmentTappedCommandAsync, () => this.File != null);
            // The predicate reads the subclass's IsReadOnly on every check, so the command follows
            // changes to it.
            this.RemoveAttachmentCommand = new CustomCommand(this.ExecuteRemoveAttachmentCommandAsync, () => !this.IsReadOnly);
        }

        public event EventHandler<ValueEventArgs<IFile>> AttachmentChanged;

        public IFile File
        {
            get => this.file;
            private set
            {
                // SetValue returns true only for a real change; FileName is computed from File and
                // needs its own notice.
                if (this.SetValue(ref this.file, value))
                {
                    this.OnPropertyChanged(nameof(this.FileName));
                }
            }
        }

        /// <summary>
        /// Drops any directory part, so "a/b/photo.jpg" gives "photo.jpg"; with no file it is null.
        /// </summary>
        public string FileName => Path.GetFileName(this.File?.FileName);

        public ImageSource Thumbnail
        {
            get => this.thumbnail;
            private set => this.SetValue(ref this.thumbnail, value);
        }

        public TransmissionStatus TransmissionStatus
        {
            get => this.transmissionStatus;
            private set
            {
                if (this.SetValue(ref this.transmissionStatus, value))
                {
                    // IsSynced is derived from the status, so bindings to it are told here.
                    this.OnPropertyChanged(nameof(this.IsSynced));
                }
            }
        }

        /// <summary>
        /// Uploaded, downloaded or confirmed by the server.
        /// </summary>
        public bool IsSynced => this.TransmissionStatus is TransmissionStatus.Synced or TransmissionStatus.Uploaded or TransmissionStatus.Downloaded;

        public abstract bool IsReadOnly { get; }

        public ICustomCommand AttachmentTappedCommand { get; }

        public ICustomCommand RemoveAttachmentCommand { get; }

        public abstract Task SaveAttachmentAsync(ICrossMediaFile mediaFile);

        /// <summary>
        /// Drops a replacement made by <see cref="SaveAttachmentAsync"/> and shows the file it replaced.
        /// </summary>
        public virtual async Task Revert()
        {
            // Captured before any await, because UpdateAsync below replaces File with the parent.
            IFile replacement = this.File;
            // With no parent there is nothing to fall back to, so the replacement is kept.
            if (this.IsDisposed || replacement?.Parent == null)
            {
                return;
            }

            // The replacement's file and thumbnail go first, then the parent is shown, and only
            // then are listeners told, so the event carries the parent.
            await this.DeleteAttachmentFileAsync(replacement);
            await this.UpdateAsync(replacement.Parent);
            this.OnAttachmentChanged();
        }

        /// <summary>
        /// Takes the file to show (an <see cref="IFile"/>).
        /// </summary>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Data of any other type leaves the current file, status and thumbnail as they were.
            if (data is not IFile newFile)
            {
                return;
            }

            this.File = newFile;
            this.TransmissionStatus = newFile.Transmitted;
            // File and status are already set while the thumbnail loads, so the name and sync
            // state show first.
            this.Thumbnail = await this.ViewModelContext.ThumbnailService.GetThumbnailAsync(newFile);
        }

        public virtual async Task DeleteAttachmentFileAsync(IFile fileToRemove)
        {
            if (fileToRemove == null)
            {
                return;
            }

            // The stored attachment is removed before its cached thumbnail is cleaned.
            await this.ViewModelContext.AttachmentsFactory.RemoveAttachmentAsync(fileToRemove);
            await this.ViewModelContext.ThumbnailService.CleanAsync(fileToRemove);
        }

        protected void OnAttachmentChanged()
        {
            // Listeners receive whatever File is when the event is raised.
            this.AttachmentChanged?.Invoke(this, new ValueEventArgs<IFile>(this.File));
        }

        private async Task ExecuteAttachmentTappedCommandAsync(object attachments)
        {
            // PDF documents open in the app's viewer, where they can be filled in and signed.
            if (this.ViewModelContext.DocumentInteraction.GetMimeType(this.File.FileName) == "application/pdf")
            {
                await this.ViewModelContext.NavigationService.ShowPdfDocumentAsync(this);
                return;
            }

            // A parameter of another type reaches the viewer as null.
            await this.ViewModelContext.NavigationService.OpenAttachmentAsync(this, attachments as SmartObservableCollection<IAttachmentViewModel>);
        }

        private async Task ExecuteRemoveAttachmentCommandAsync(object attachments)
        {
            // The owner of the collection disposes this view model when it is removed.
            await this.DeleteAttachmentFileAsync(this.File);
            // The collection feeds the UI, so the removal runs on the main thread; if the
            // parameter is not a collection, the file is still deleted but the item stays listed.
            await DeviceEx.InvokeOnMainThreadAsync(() => (attachments as ICollection<IAttachmentViewModel>)?.Remove(this));
        }
    }
}
