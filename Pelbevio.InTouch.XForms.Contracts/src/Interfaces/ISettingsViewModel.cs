/*
 * Settings view model with no members beyond IViewModelBase.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ISettingsViewModel : IViewModelBase
    {
    }
}
