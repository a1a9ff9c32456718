/*
 * One attached file as shown in a view. It holds the IFile, its name and thumbnail, and read-only
 * flags for sync state and read-only mode. It offers commands for tapping and removing, and an
 * AttachmentChanged event that carries an IFile.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.Mobile.Contracts;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IAttachmentViewModel : IViewModelBase
    {
        IFile File { get; }
        string FileName { get; }
        ImageSource Thumbnail { get; }
        bool IsSynced { get; }
        bool IsReadOnly { get; }
        ICustomCommand AttachmentTappedCommand { get; }
        ICustomCommand RemoveAttachmentCommand { get; }
        event EventHandler<ValueEventArgs<IFile>> AttachmentChanged;
        /// <summary>
        /// Takes the content from an ICrossMediaFile; Revert, beside it, takes no arguments.
        /// </summary>
        Task SaveAttachmentAsync(ICrossMediaFile mediaFile);
        Task Revert();
    }
}
