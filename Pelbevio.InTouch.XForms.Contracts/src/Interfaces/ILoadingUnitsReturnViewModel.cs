/*
 * The return of loading units, with unit view models, signature visibility and reset, validity,
 * and confirm and cancel commands. ResultTask is a Task<bool?>, matching
 * INavigationService.ShowLoadingUnitReturnAsync.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ILoadingUnitsReturnViewModel : IViewModelBase
    {
        SmartObservableCollection<ILoadingUnitViewModel> LoadingUnits { get; }
        bool SignatureVisible { get; }
        bool IsValid { get; }
        ICustomCommand ResetSignatureCommand { get; }
        ICustomCommand ConfirmLoadingUnitsCommand { get; }
        ICustomCommand CancelCommand { get; }
        Task<bool?> ResultTask { get; }
    }
}
