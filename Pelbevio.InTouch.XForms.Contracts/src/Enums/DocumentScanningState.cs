/*
 * Steps of the document scanning screen, as reported by
 * IDocumentScanningViewModel.DocumentScanningState.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum DocumentScanningState
    {
        Idle,
        Initial,
        Automatic,
        Correction,
        Editing,
        Filter,
        Reset,
        Revert,
        Review,
    }
}
