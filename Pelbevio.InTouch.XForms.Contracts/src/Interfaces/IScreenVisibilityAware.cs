/*
 * Tells a screen object when it is shown or hidden.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IScreenVisibilityAware
    {
        bool IsVisible { get; }
        void OnShow();
        void OnHide();
    }
}
