/*
 * Lets the user replace a station's picture attachment. UpdateAsync loads a file, alone or paired
 * with its station in a tuple, and remembers the station. SaveAttachmentAsync uses that station to
 * create a new picture from captured media. The new picture goes under the current file's parent,
 * or under the current file when it has no parent. When there was a parent, the old file is
 * deleted in the background, the new file is loaded and a change is raised. Failures are logged,
 * not rethrown.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class StopDetailsAttachmentViewModel : AttachmentViewModel, IStopDetailsAttachmentViewModel
    {
        private IStation station;

        public StopDetailsAttachmentViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        public override bool IsReadOnly => false;

        public override async Task SaveAttachmentAsync(ICrossMediaFile mediaFile)
        {
            if (this.IsDisposed)
            {
                return;
            }

            try
            {
                // The media file is disposed when saving ends, whether it succeeds or fails.
                using (mediaFile)
                {
                    IFile currentFile = this.File;
                    var currentParent = currentFile?.Parent;

                    // If the existing file is not an IFileEx the cast throws, and the catch below
                    // logs it.
                    var file = await this.ViewModelContext.AttachmentsFactory.CreateStationFileAsync(this.station, FileType.Picture, mediaFile, (IFileEx)(currentParent ?? currentFile), true);

                    if (currentParent != null)
                    {
                        // A file without a parent is never deleted, because it was passed above as
                        // the new file's parent.
                        await DeviceEx.InvokeInBackgroundAsync(() => this.DeleteAttachmentFileAsync(currentFile));
                    }

                    await base.UpdateAsync(file);

                    this.OnAttachmentChanged();
                }
            }
            catch (Exception exception)
            {
                // The exception is swallowed, so the previously loaded file stays displayed.
                this.Log.Error($"Attachment saving failed.", exception);
            }
        }

        public override async Task UpdateAsync(object data)
        {
            // Data of any other type is ignored, and a bare IFile keeps the station set by an
            // earlier tuple.
            switch (data)
            {
                case IFile file:
                    await base.UpdateAsync(file);
                    break;

                case ValueTuple<IFile, IStation> fileContext:
                    await base.UpdateAsync(fileContext.Item1);
                    this.station = fileContext.Item2;
                    break;

                // A tuple declared with IFileEx does not match the IFile tuple case above, so it
                // needs its own case.
                case ValueTuple<IFileEx, IStation> fileExContext:
                    await base.UpdateAsync(fileExContext.Item1);
                    this.station = fileExContext.Item2;
                    break;
            }
        }
    }
}
