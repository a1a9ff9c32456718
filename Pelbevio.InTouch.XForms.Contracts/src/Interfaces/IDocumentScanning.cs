/*
 * A scan session over a list of pages. AddPage and RemovePageAt edit the list,
 * DetectDocumentsAsync runs detection, and GetFileAsync yields one media file. It is IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Enums;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IDocumentScanning : IDisposable
    {
        IList<IDocumentPage> Pages { get; }
        long? DocumentCategoryId { get; }
        IDocumentPage AddPage(ICrossMediaFile file, DocumentPageSource documentPageSource);
        void RemovePageAt(int index);
        Task DetectDocumentsAsync();
        Task<ICrossMediaFile> GetFileAsync();
    }
}
