/*
 * One loading unit line: description, quantity, and the given and taken counts, with
 * ConfirmLoadingUnit to confirm it.
 */
namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ILoadingUnitViewModel : IViewModelBase
    {
        string Description { get; }
        int Quantity { get; }
        int Given { get; }
        int Taken { get; }
        void ConfirmLoadingUnit();
    }
}
