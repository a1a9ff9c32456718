/*
 * Holds a document category's id and name, with flags for which ways of adding a document are
 * enabled. The data model converter instantiates it for its interface.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    internal sealed class InTouchDocumentCategoryAssignment : IInTouchDocumentCategoryAssignment
    {
        public long DocumentCategoryId { get; set; }

        public string Designation { get; set; }

        public bool GalleryAction { get; set; }

        public bool TakePictureAction { get; set; }

        public bool ScanDocumentAction { get; set; }

        public bool AttachDocumentAction { get; set; }
    }
}
