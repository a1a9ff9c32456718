namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface INavigationApplication
    {
        string DisplayName { get; }
        bool IsAvailable { get; }
        bool CanRoute { get; }
    }
}
