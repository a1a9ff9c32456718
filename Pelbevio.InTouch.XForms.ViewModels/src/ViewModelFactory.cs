/*
 * Hands out view models resolved from the scope in SoloDependencyProvider.Scope. Properties cache
 * one instance per screen in static fields, so every factory instance shares them. The create
 * methods build fresh or recycled instances and can fill them with data through
 * UpdateViewModelAsync, which runs the update in the background between BatchBegin and
 * BatchCommit. Clear and Dispose dispose the cached instances and null them so the next property
 * read resolves new ones. The company and vehicle login view models survive Clear unless disposing
 * is true.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Autofac;

    using Pelbevio.InTouch.XForms.Contracts.Interfaces;
    using Pelbevio.InTouch.XForms.Utils.Extensions;
    using Pelbevio.Mobile.Common;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    ///     The factory for creating view models.
    /// </summary>
    public class ViewModelFactory : IViewModelFactory, IDisposable
    {
        /// <summary>
        /// Static cache shared by all factory instances; null means not yet resolved or cleared by
        /// InternalClear.
        /// </summary>
        private static volatile ICompanyLoginViewModel companyLoginViewModel;

        private static volatile IVehicleLoginViewModel vehicleLoginViewModel;

        private static volatile IToursListViewModel toursListViewModel;

        private static volatile IMessageListViewModel messageListViewModel;

        private static volatile ISettingsViewModel settingsViewModel;

        private static volatile IDocumentsViewModel documentsViewModel;

        /// <summary>
        /// Same interface as documentsViewModel but its own cache slot, so
        /// SpecificDocumentsViewModel and DocumentsViewModel are kept and cleared independently.
        /// </summary>
        private static volatile IDocumentsViewModel specificDocumentsViewModel;

        private static volatile IAddItemViewModel addItemViewModel;

        private static volatile IGalleryViewModel galleryViewModel;

        private static volatile IMainMenuViewModel mainMenuViewModel;

        private static volatile IScanningViewModel scanningViewModel;

        private static volatile ISignatureViewModel signatureViewModel;

        private static volatile IStopCarouselViewModel stopsViewModel;

        private static volatile ITourDetailsViewModel tourDetailsViewModel;

        private static volatile IStopDetailsViewModel stopDetailsViewModel;

        private static volatile ILoadingUnitsReturnViewModel loadingUnitsReturnViewModel;

        private static volatile IMasterLabelViewModel masterLabelViewModel;

        private static volatile IDocumentScanningViewModel documentScanningViewModel;

        private static volatile IWebViewModel webViewModel;

        private static volatile IPdfViewModel pdfViewModel;

        /// <summary>
        /// Per instance, unlike the static caches, so disposing one factory clears the cached view
        /// models seen by every other factory too.
        /// </summary>
        private volatile bool isDisposed;

        private static ILog Log { get; } = LogManager.GetLogger(typeof(ViewModelFactory));

        /// <summary>
        /// Each property returns the cached instance or resolves and stores one. When Resolve
        /// returns null because no scope exists, null is stored and the next read tries again.
        /// </summary>
        public IAddItemViewModel AddItemViewModel => addItemViewModel ?? (addItemViewModel = Resolve<IAddItemViewModel>());

        public IGalleryViewModel GalleryViewModel => galleryViewModel ?? (galleryViewModel = Resolve<IGalleryViewModel>());

        public IMainMenuViewModel MainMenuViewModel => mainMenuViewModel ?? (mainMenuViewModel = Resolve<IMainMenuViewModel>());

        public IScanningViewModel ScanningViewModel => scanningViewModel ?? (scanningViewModel = Resolve<IScanningViewModel>());

        public ISignatureViewModel SignatureViewModel => signatureViewModel ?? (signatureViewModel = Resolve<ISignatureViewModel>());

        public IStopCarouselViewModel StopsViewModel => stopsViewModel ?? (stopsViewModel = Resolve<IStopCarouselViewModel>());

        public ITourDetailsViewModel TourDetailsViewModel => tourDetailsViewModel ?? (tourDetailsViewModel = Resolve<ITourDetailsViewModel>());

        public IStopDetailsViewModel StopDetailsViewModel => stopDetailsViewModel ?? (stopDetailsViewModel = Resolve<IStopDetailsViewModel>());

        /// <summary>
        /// The two login view models are cached like the others but InternalClear only drops them
        /// when disposing is true.
        /// </summary>
        public ICompanyLoginViewModel CompanyLoginViewModel => companyLoginViewModel ?? (companyLoginViewModel = Resolve<ICompanyLoginViewModel>());

        public IVehicleLoginViewModel VehicleLoginViewModel => vehicleLoginViewModel ?? (vehicleLoginViewModel = Resolve<IVehicleLoginViewModel>());

        public IToursListViewModel ToursListViewModel => toursListViewModel ?? (toursListViewModel = Resolve<IToursListViewModel>());

        public IMessageListViewModel MessageListViewModel => messageListViewModel ?? (messageListViewModel = Resolve<IMessageListViewModel>());

        public ISettingsViewModel SettingsViewModel => settingsViewModel ?? (settingsViewModel = Resolve<ISettingsViewModel>());

        public IDocumentsViewModel DocumentsViewModel => documentsViewModel ?? (documentsViewModel = Resolve<IDocumentsViewModel>());

        /// <summary>
        /// Resolves IDocumentsViewModel a second time; whether this is a different object from
        /// DocumentsViewModel depends on how the container registers the type.
        /// </summary>
        public IDocumentsViewModel SpecificDocumentsViewModel => specificDocumentsViewModel ?? (specificDocumentsViewModel = Resolve<IDocumentsViewModel>());

        public ILoadingUnitsReturnViewModel LoadingUnitsReturnViewModel => loadingUnitsReturnViewModel ?? (loadingUnitsReturnViewModel = Resolve<ILoadingUnitsReturnViewModel>());

        public IMasterLabelViewModel MasterLabelViewModel => masterLabelViewModel ?? (masterLabelViewModel = Resolve<IMasterLabelViewModel>());

        public IDocumentScanningViewModel DocumentScanningViewModel => documentScanningViewModel ?? (documentScanningViewModel = Resolve<IDocumentScanningViewModel>());

        public IWebViewModel WebViewModel => webViewModel ?? (webViewModel = Resolve<IWebViewModel>());
        
        public IPdfViewModel PdfViewModel => pdfViewModel ?? (pdfViewModel = Resolve<IPdfViewModel>());

        /// <summary>
        /// Clears the view models.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> also the reusable singletons are disposed.</param>
        public void Clear(bool disposing = false)
        {
            // Works on the static caches, so it affects all factories. It does not set isDisposed,
            // so properties keep working and resolve new instances afterwards.
            InternalClear(disposing);
        }

        /// <summary>
        /// Create view model using Autofac
        /// </summary>
        /// <typeparam name="T">Type of the view model</typeparam>
        /// <param name="data">data for view model</param>
        /// <param name="autoUpdate">if set to <c>true</c> the view model is updated (with data) automaticaly, which uses the background service</param>
        /// <returns>
        /// New Instance of ViewModel
        /// </returns>
        public virtual async Task<T> CreateViewModelAsync<T>(object data = null, bool autoUpdate = true)
            where T : class, IViewModelBase
        {
            // Yields null when no scope is available; the null check below then skips the update
            // and null is returned.
            var viewModel = Resolve<T>();

            // With autoUpdate false the view model comes back unfilled. A null data argument is
            // also skipped inside UpdateViewModelAsync.
            if (viewModel != null && autoUpdate)
            {
                await UpdateViewModelAsync(viewModel, data);
            }

            return viewModel;
        }

        /// <summary>
        /// Create or update view model using Autofac
        /// </summary>
        /// <typeparam name="T">Type of the view model</typeparam>
        /// <param name="viewModels">collection of view models to be used for output (created or updated)</param>
        /// <param name="data">collection of data for view model</param>
        /// <param name="autoUpdate">if set to <c>true</c> the view model is updated (with data) automaticaly, which uses the background service</param>
        /// <returns>
        /// Table of View Models
        /// </returns>
        public virtual async Task<IEnumerable<T>> CreateOrUpdateViewModelsAsync<T>(IEnumerable<T> viewModels, IEnumerable<object> data, bool autoUpdate = true)
            where T : class, IViewModelBase
        {
            // Pairs existing view models with data items in order. Example: 3 view models and 5
            // items updates the 3, creates 2 more and returns 5. With 5 view models and 3 items it
            // updates 3, disposes the last 2 and returns 3.
            var output = new List<T>();

            // A null viewModels or data collection is treated as empty, so null data disposes
            // every existing view model and returns an empty list.
            using (var currentViewModels = viewModels?.GetEnumerator() ?? Enumerable.Empty<T>().GetEnumerator())
            {
                using (var newData = data?.GetEnumerator() ?? Enumerable.Empty<object>().GetEnumerator())
                {
                    while (currentViewModels.MoveNext())
                    {
                        // Data ran out. The current view model is disposed here because break
                        // skips it and the trailing loop starts at the next element, so otherwise
                        // it would be neither returned nor disposed.
                        if (!newData.MoveNext())
                        {
                            currentViewModels.Current.DisposeSafely();
                            break;
                        }

                        // Update
                        if (autoUpdate)
                        {
                            // Existing instances are reused, not replaced; only their content
                            // changes, and without autoUpdate they are returned untouched.
                            await UpdateViewModelAsync(currentViewModels.Current, newData.Current);
                        }

                        output.Add(currentViewModels.Current);
                    }

                    // Extend
                    while (newData.MoveNext())
                    {
                        // Goes through CreateViewModelAsync, so a missing scope adds null entries
                        // to the output.
                        var viewModel = await CreateViewModelAsync<T>(newData.Current, autoUpdate);

                        output.Add(viewModel);
                    }

                    // Disposes the surplus view models left after the break. If the first loop
                    // ended normally this enumerator is exhausted and the loop does nothing.
                    while (currentViewModels.MoveNext())
                    {
                        currentViewModels.Current.DisposeSafely();
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Create view models using Autofac
        /// </summary>
        /// <typeparam name="T">The type of the view model</typeparam>
        /// <param name="amount">The amount of viewmodels to create</param>
        /// <returns>The collection of viewmodels</returns>
        public async Task<IEnumerable<T>> CreateViewModelsAsync<T>(int amount)
            where T : class, IViewModelBase
        {
            // An amount of zero or less returns an empty list. Instances are created one after
            // another, each awaited before the next.
            var results = new List<T>();

            for (var i = 0; i < amount; i++)
            {
                // No data is passed, so even with the default autoUpdate the update step returns
                // early and each view model is left unfilled.
                results.Add(await CreateViewModelAsync<T>());
            }

            return results;
        }

        public void Dispose()
        {
            // Disposing with true clears all cached view models, the login ones included.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resolve the specified view model
        /// </summary>
        /// <typeparam name="T">The view model type</typeparam>
        /// <returns>The instance of the view model</returns>
        private static T Resolve<T>()
            where T : class, IViewModelBase
        {
            // The scope is read on every call rather than captured, so a scope replaced later is
            // picked up and a missing one yields null instead of throwing.
            var scope = SoloDependencyProvider.Scope;

            return scope?.Resolve<T>();
        }

        private static async Task UpdateViewModelAsync(IViewModelBase viewModel, object data)
        {
            // No data means nothing to apply; BatchBegin and BatchCommit are not called at all.
            if (viewModel == null || data == null)
            {
                return;
            }

            // The update runs through DeviceEx.InvokeInBackgroundAsync, and the caller awaits the
            // task it returns.
            await DeviceEx.InvokeInBackgroundAsync(
                async () =>
                    {
                        // BatchBegin sits inside the try so that BatchCommit in finally runs even
                        // when BatchBegin or UpdateAsync throws.
                        try
                        {
                            viewModel.BatchBegin();
                            await viewModel.UpdateAsync(data);
                        }
                        catch (Exception ex)
                        {
                            // Update failures are logged and swallowed, so callers receive the
                            // view model as if the update had succeeded.
                            Log.Error($"The view model of the type {viewModel.GetType()} could not be updated", ex);
                        }
                        finally
                        {
                            viewModel.BatchCommit();
                        }
                    });
        }

        private static void InternalClear(bool disposing = false)
        {
            // Every cache slot is passed to DisposeSafely, including slots never read, which are
            // null here.
            toursListViewModel.DisposeSafely();
            messageListViewModel.DisposeSafely();
            settingsViewModel.DisposeSafely();
            documentsViewModel.DisposeSafely();
            specificDocumentsViewModel.DisposeSafely();
            addItemViewModel.DisposeSafely();
            galleryViewModel.DisposeSafely();
            mainMenuViewModel.DisposeSafely();
            scanningViewModel.DisposeSafely();
            signatureViewModel.DisposeSafely();
            stopsViewModel.DisposeSafely();
            tourDetailsViewModel.DisposeSafely();
            stopDetailsViewModel.DisposeSafely();
            loadingUnitsReturnViewModel.DisposeSafely();
            masterLabelViewModel.DisposeSafely();
            documentScanningViewModel.DisposeSafely();
            webViewModel.DisposeSafely();
            pdfViewModel.DisposeSafely();

            // Nulling after disposal makes the next property read resolve a fresh instance instead
            // of returning a disposed one.
            toursListViewModel = null;
            messageListViewModel = null;
            settingsViewModel = null;
            documentsViewModel = null;
            specificDocumentsViewModel = null;
            addItemViewModel = null;
            galleryViewModel = null;
            mainMenuViewModel = null;
            scanningViewModel = null;
            signatureViewModel = null;
            stopsViewModel = null;
            tourDetailsViewModel = null;
            stopDetailsViewModel = null;
            loadingUnitsReturnViewModel = null;
            masterLabelViewModel = null;
            documentScanningViewModel = null;
            webViewModel = null;
            pdfViewModel = null;

            // Only a full clear drops the login view models; Clear() with the default argument
            // keeps them alive.
            if (disposing)
            {
                companyLoginViewModel.DisposeSafely();
                vehicleLoginViewModel.DisposeSafely();
                companyLoginViewModel = null;
                vehicleLoginViewModel = null;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops after the first.
            if (this.isDisposed)
            {
                return;
            }

            // Dispose(false) marks the factory disposed without clearing the caches.
            if (disposing)
            {
                InternalClear(true);
            }

            // Only this method reads the flag; the properties and create methods do not check it.
            this.isDisposed = true;
        }
    }
}
