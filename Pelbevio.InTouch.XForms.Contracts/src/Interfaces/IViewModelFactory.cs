/*
 * Gives one view model per screen as properties, from logins through the menu, messages,
 * documents, scanning, signature, stops, tours, loading units, master label, web and PDF. It can
 * also clear them and create view models of a given type from data. The creating methods take an
 * object as data, the same type IViewModelBase.UpdateAsync takes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IViewModelFactory
    {
        ICompanyLoginViewModel CompanyLoginViewModel { get; }
        IVehicleLoginViewModel VehicleLoginViewModel { get; }
        IMainMenuViewModel MainMenuViewModel { get; }
        IMessageListViewModel MessageListViewModel { get; }
        IDocumentsViewModel SpecificDocumentsViewModel { get; }
        IAddItemViewModel AddItemViewModel { get; }
        IGalleryViewModel GalleryViewModel { get; }
        IScanningViewModel ScanningViewModel { get; }
        ISignatureViewModel SignatureViewModel { get; }
        IStopCarouselViewModel StopsViewModel { get; }
        ITourDetailsViewModel TourDetailsViewModel { get; }
        IStopDetailsViewModel StopDetailsViewModel { get; }
        ILoadingUnitsReturnViewModel LoadingUnitsReturnViewModel { get; }
        IMasterLabelViewModel MasterLabelViewModel { get; }
        IDocumentScanningViewModel DocumentScanningViewModel { get; }
        IWebViewModel WebViewModel { get; }
        IPdfViewModel PdfViewModel { get; }
        /// <summary>
        /// disposing defaults to false; view models are IDisposable through IViewModelBase.
        /// </summary>
        void Clear(bool disposing = false);
        /// <summary>
        /// data defaults to null and autoUpdate to true; T must be a class implementing
        /// IViewModelBase.
        /// </summary>
        Task<T> CreateViewModelAsync<T>(object data = null, bool autoUpdate = true) where T : class, IViewModelBase;
        /// <summary>
        /// Takes both existing view models and a sequence of data objects, and returns a sequence
        /// of T.
        /// </summary>
        Task<IEnumerable<T>> CreateOrUpdateViewModelsAsync<T>(IEnumerable<T> viewModels, IEnumerable<object> data, bool autoUpdate = true) where T : class, IViewModelBase;
    }
}
