/*
 * Where a scanned page came from, passed to IDocumentScanning.AddPage and read back from
 * IDocumentPage.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum DocumentPageSource
    {
        Undefined,
        Camera,
        PhotoLibrary,
        StorageProvider,
    }
}
