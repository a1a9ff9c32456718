/*
 * A page's Title and Subtitle, both read-only.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IPageHeader
    {
        string Title { get; }
        string Subtitle { get; }
    }
}
