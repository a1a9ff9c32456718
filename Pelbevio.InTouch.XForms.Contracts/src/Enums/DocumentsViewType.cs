/*
 * Two layouts a documents view can take: Default or PendingsAndTransferreds.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Enums
{
    public enum DocumentsViewType
    {
        Default,
        PendingsAndTransferreds,
    }
}
