/*
 * Manages one document attachment on a checklist item and replaces it with newly captured media.
 * UpdateAsync must first receive a tuple carrying the checklist storage and item.
 * SaveAttachmentAsync and DeleteAttachmentFileAsync dereference those fields with the
 * null-forgiving operator. SaveAttachmentAsync builds the new file against the current file's
 * parent, or against the file itself when it has no parent. It then removes the current file: a
 * derived file is deleted in the background, while an original is soft-removed. Revert restores
 * the parent through file storage before the base revert runs.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.ViewModels;

#nullable enable
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class ChecklistItemDocumentAttachmentViewModel : AttachmentViewModel, IChecklistItemDocumentAttachmentViewModel
    {
        private IChecklistStorage? checklistStorage;

        private IChecklistItem? checklistItem;

        public ChecklistItemDocumentAttachmentViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        public override bool IsReadOnly => false;

        public override async Task SaveAttachmentAsync(ICrossMediaFile mediaFile)
        {
            if (IsDisposed)
            {
                return;
            }

            IFile? file = null;
            try
            {
                // The using block disposes mediaFile on every exit from this block, including when
                // an exception is thrown.
                using (mediaFile)
                {
                    file = File;
                    // The parent is preferred. For a first replacement the file itself acts as the
                    // parent, so the category is inherited from whichever one is used.
                    IFileEx? parent = (IFileEx?)(file?.Parent ?? file);
                    if (parent != null)
                    {
                        if (parent.DocumentCategoryId.HasValue)
                        {
                            mediaFile.DocumentCategoryId = parent.DocumentCategoryId;
                        }
                    }

                    // The same parent-or-file is passed as the base, so every replacement hangs
                    // off one original rather than chaining.
                    var newFile = await ViewModelContext.AttachmentsFactory.CreateChecklistItemFileAsync(checklistStorage!,
                        checklistItem!,
                        mediaFile,
                        (IFileEx?)(file?.Parent ?? file));

                    // A current file with a parent is a previous replacement, so it is deleted
                    // outright.
                    if (file?.Parent != null)
                    {
                        await DeviceEx.InvokeInBackgroundAsync(() => DeleteAttachmentFileAsync(file));
                    }
                    else
                    {
                        // An original file is only marked soft-removed, not deleted.
                        await ViewModelContext.FileStorage.MarkAsSoftRemoveFileAsync(file!);
                    }

                    await base.UpdateAsync(newFile);
                    OnAttachmentChanged();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers see the task complete normally.
                Log.Error("Attachment saving failed.", ex);
            }
        }

        public override async Task Revert()
        {
            // Without a parent there is no earlier file to restore.
            if (IsDisposed || File?.Parent == null)
            {
                return;
            }

            await ViewModelContext.FileStorage.RestoreFileAsync((IFileEx)File.Parent);
            await base.Revert();
        }

        public override async Task UpdateAsync(object data)
        {
            // Data of any other type is ignored, and the stored storage and item stay unchanged.
            if (data is IFile file)
            {
                await base.UpdateAsync(file);
            }
            else if (data is ValueTuple<IFile, IChecklistStorage, IChecklistItem> fileContext)
            {
                await base.UpdateAsync(fileContext.Item1);
                this.checklistStorage = fileContext.Item2;
                this.checklistItem = fileContext.Item3;
            }
            else if (data is ValueTuple<IFileEx, IChecklistStorage, IChecklistItem> fileContestEx)
            {
                await base.UpdateAsync(fileContestEx.Item1);
                this.checklistStorage = fileContestEx.Item2;
                this.checklistItem = fileContestEx.Item3;
            }
        }

        public override async Task DeleteAttachmentFileAsync(IFile fileToRemove)
        {
            // An empty key skips the checklist-storage deletion, but the base deletion below still
            // runs.
            string? itemKey = checklistStorage!.GetItemKey(checklistItem!);
            if (!string.IsNullOrEmpty(itemKey))
            {
                await checklistStorage!.DeleteFileAsync(itemKey!, fileToRemove);
            }

            await base.DeleteAttachmentFileAsync(fileToRemove);
        }
    }
}
