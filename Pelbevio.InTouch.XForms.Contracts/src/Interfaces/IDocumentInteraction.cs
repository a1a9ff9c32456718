/*
 * Opens documents on the device, reports whether one can be opened and its MIME type, and produces
 * a PDF thumbnail stream, 300 wide unless given.
 */
using System.IO;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IDocumentInteraction
    {
        bool CanOpenDocument(string filePath);
        void OpenDocument(string filePath);
        string GetMimeType(string filePath);
        Task<Stream> GetPdfThumbnailAsync(string filePath, int maxWidth = 300);
    }
}
