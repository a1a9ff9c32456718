/*
 * Gets thumbnails of files as ImageSource, and cleans them all or for one file.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IThumbnailService
    {
        Task CleanAsync();
        Task CleanAsync(IFile file);
        Task<ImageSource> GetThumbnailAsync(IFile file);
    }
}
