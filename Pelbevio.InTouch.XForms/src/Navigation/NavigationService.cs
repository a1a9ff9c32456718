using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.DataAccess.Communication;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Dependencies;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Permission;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.InTouch.XForms.Views.Service;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using Xamarin.Essentials;
using Xamarin.Forms;

using Path = System.IO.Path;
using Permissions = Pelbevio.InTouch.XForms.Utils.Permission.Permissions;

namespace Pelbevio.InTouch.XForms.Navigation {
	/// <summary>
	/// The navigation service implementation of <see cref="INavigationService"/>.
	/// </summary>
	/// <seealso cref="INavigationService" />
	internal class NavigationService : INavigationService {
		/// <summary>
		/// The logon data storage.
		/// </summary>
		private readonly ILogOnDataStorage logonDataStorage;

		/// <summary>
		/// The logon process logging into <c>InTouchService</c>
		/// </summary>
		private readonly ILogOnProcess logOnProcess;

		/// <summary>
		/// The view model factory.
		/// </summary>
		private readonly IViewModelFactory modelFactory;

		/// <summary>
		/// The keyboard manager implementation.
		/// </summary>
		private readonly IKeyboardManager keyboardManager;

		/// <summary>
		/// The document interaction implementation.
		/// </summary>
		private readonly IDocumentInteraction documentInteraction;

		private readonly ITourDataRepository tourDataRepository;

		private readonly IBarcodeScannerManager barcodeScannerManager;

		private readonly IMessageBus messageBus;

		private WeakReference<AddItemPage> addItemPageRef;
		private WeakReference<NavigationPage> addItemNavigationPageRef;
		private WeakReference<CompanyLoginPage> companyLoginPageRef;
		private WeakReference<GalleryPage> galleryPageRef;
		private WeakReference<NavigationPage> galleryNavigationPageRef;
		private WeakReference<NavigationPage> loginPageRef;
		private WeakReference<MainMenuPage> mainMenuPageRef;
		private WeakReference<ScanningPage> scanningPageRef;
		private WeakReference<SignaturePage> signaturePageRef;
		private WeakReference<NavigationPage> signatureNavigationPageRef;
		private WeakReference<TourPage> tourPageRef;
		private WeakReference<DocumentScanningPage> documentScanningPageRef;
		private WeakReference<NavigationPage> documentScanningNavigationPageRef;
		private WeakReference<VehicleLoginPage> vehicleLoginPageRef;
		private WeakReference<LoadingUnitsReturnPage> loadingUnitsReturnPageRef;
		private WeakReference<NavigationPage> loadingUnitsReturnNavigationPageRef;
		private WeakReference<MasterLabelPage> masterLabelPageRef;
		private WeakReference<NavigationPage> masterLabelNavigationPageRef;
		private WeakReference<Views.Customs.PdfPage> pdfPageRef;
		private WeakReference<WebPage> webPageRef;
		private WeakReference<NavigationPage> webPageNavigationPageRef;
		private WeakReference<DocumentsPage> specificDocumentsPageRef;
		private WeakReference<DocumentsPage> pendingsPageRef;
		private WeakReference<DocumentsPage> transferredsPageRef;

		private Uri inAppNavigationUri = null;
		private readonly Object inAppNavigationUriLock = new object();

		private static readonly ILog log = LogManager.GetLogger(typeof(NavigationService));

		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationService"/> class.
		/// </summary>
		/// <param name="logOnProcess">The logon process logging into <c>InTouchService</c>.</param>
		/// <param name="logonDataStorage">The logon data storage.</param>
		/// <param name="modelFactory">The view model factory.</param>
		/// <param name="keyboardManager">The keyboard manager implementation.</param>
		/// <param name="documentInteraction">The document interaction implementation.</param>
		/// <param name="drivingStatus">The driving status.</param>
		/// <param name="tourDataRepository">The tour data repository.</param>
		public NavigationService(ILogOnProcess logOnProcess, ILogOnDataStorage logonDataStorage, IViewModelFactory modelFactory, IKeyboardManager keyboardManager, IDocumentInteraction documentInteraction, IDrivingStatus drivingStatus, ITourDataRepository tourDataRepository, IBarcodeScannerManager barcodeScannerManager, IMessageBus messageBus) {
			this.logOnProcess = logOnProcess;
			this.logonDataStorage = logonDataStorage;
			this.modelFactory = modelFactory;
			this.keyboardManager = keyboardManager;
			this.documentInteraction = documentInteraction;
			this.tourDataRepository = tourDataRepository;
			this.barcodeScannerManager = barcodeScannerManager;
			this.messageBus = messageBus;

			DrivingStateInteraction = new DrivingStateInteraction(this, drivingStatus);

			DeviceEx.CheckMainThread();
		}

		/// <inheritdoc/>
		public Uri InAppNavigationUri {
			get {
				lock (inAppNavigationUriLock) {
					return inAppNavigationUri;
				}
			}
			set {
				log.Debug($"InAppNavigationUri set {value}");

				lock (inAppNavigationUriLock) {
					inAppNavigationUri = value;

					// handle navigation requests only if the user is logged in (is at tours page)
					if (value != null && logOnProcess.LoginState == LoginState.LoggedIn) {
						// The URI is read from the field inside the lock; the navigation itself
						// runs later on the main thread and first resets InAppNavigationUri to
						// null so each request is handled once.
						DeviceEx.InvokeOnMainThreadAsync(async () => await HandleInAppNavigationRequestAsync(inAppNavigationUri));
					}
				}
			}
		}

		/// <summary>
		/// Gets the add item page.
		/// </summary>
		/// <value>
		/// The add item page.
		/// </value>
		protected AddItemPage AddItemPage => GetOrSetTarget(ref addItemPageRef, () => new (new AddItemPage()));

		/// <summary>
		/// Gets the navigation page hosting <see cref="AddItemPage"/>.
		/// </summary>
		/// <value>
		/// The navigation page hosting the <see cref="AddItemPage"/>.
		/// </value>
		protected NavigationPage AddItemNavigationPage => GetOrSetTarget(ref addItemNavigationPageRef, () => new(new NavigationPage(AddItemPage)));

		/// <summary>
		/// Gets the company login page.
		/// </summary>
		/// <value>
		/// The company login page.
		/// </value>
		protected CompanyLoginPage CompanyLoginPage => GetOrSetTarget(ref companyLoginPageRef, () => new(new CompanyLoginPage()));

		/// <summary>
		/// Gets the login page.
		/// </summary>
		/// <value>
		/// The login page.
		/// </value>
		protected NavigationPage LoginPage => GetOrSetTarget(ref loginPageRef, () => new(new NavigationPage()));

		/// <summary>
		/// Gets the main menu page.
		/// </summary>
		/// <value>
		/// The main menu page.
		/// </value>
		protected MainMenuPage MainMenuPage => GetOrSetTarget(ref mainMenuPageRef, () => new(new MainMenuPage(this.modelFactory.MainMenuViewModel, this.keyboardManager)));

		/// <summary>
		/// Gets the scanning page.
		/// </summary>
		/// <value>
		/// The scanning page.
		/// </value>
		protected ScanningPage ScanningPage => GetOrSetTarget(ref scanningPageRef, () => new(new ScanningPage()));

		/// <summary>
		/// Gets the signature page.
		/// </summary>
		/// <value>
		/// The signature page.
		/// </value>
		protected SignaturePage SignaturePage => GetOrSetTarget(ref signaturePageRef, () => new(new SignaturePage()));

		/// <summary>
		/// Gets the navigation page hosting <see cref="SignaturePage"/>.
		/// </summary>
		/// <value>
		/// The navigation page hosting the <see cref="SignaturePage"/>.
		/// </value>
		protected NavigationPage SignatureNavigationPage => GetOrSetTarget(ref signatureNavigationPageRef, () => new(new NavigationPage(SignaturePage)));

		/// <summary>
		/// Gets the tour page.
		/// </summary>
		/// <value>
		/// The tour page.
		/// </value>
		protected TourPage TourPage => GetOrSetTarget(ref tourPageRef, () => new(new TourPage()));

		/// <summary>
		/// Gets the document scanning page.
		/// </summary>
		/// <value>
		/// The document scanning page.
		/// </value>
		protected DocumentScanningPage DocumentScanningPage => GetOrSetTarget(ref documentScanningPageRef, () => new(new DocumentScanningPage()));

		/// <summary>
		/// Gets the navigation page hosting <see cref="DocumentScanningPage"/>.
		/// </summary>
		/// <value>
		/// The navigation page hosting the <see cref="DocumentScanningPage"/>.
		/// </value>
		protected NavigationPage DocumentScanningNavigationPage => GetOrSetTarget(ref documentScanningNavigationPageRef, () => new(new NavigationPage(DocumentScanningPage)));

		/// <summary>
		/// Gets the vehicle login page.
		/// </summary>
		/// <value>
		/// The vehicle login page.
		/// </value>
		protected VehicleLoginPage VehicleLoginPage => GetOrSetTarget(ref vehicleLoginPageRef, () => new(new VehicleLoginPage()));

		/// <summary>
		/// Gets the loading unit return page.
		/// </summary>
		/// <value>
		/// The loading unit return page.
		/// </value>
		protected LoadingUnitsReturnPage LoadingUnitsReturnPage => GetOrSetTarget(ref loadingUnitsReturnPageRef, () => new(new LoadingUnitsReturnPage()));

		/// <summary>
		/// Gets the navigation page hosting <see cref="LoadingUnitsReturnPage"/>.
		/// </summary>
		/// <value>
		/// The navigation page hosting the <see cref="LoadingUnitsReturnPage"/>.
		/// </value>
		protected NavigationPage LoadingUnitsReturnNavigationPage => GetOrSetTarget(ref loadingUnitsReturnNavigationPageRef, () => new(new NavigationPage(LoadingUnitsReturnPage)));

		/// <summary>
		/// Gets the master label page.
		/// </summary>
		/// <value>
		/// The master label page.
		/// </value>
		protected MasterLabelPage MasterLabelPage => GetOrSetTarget(ref masterLabelPageRef, () => new(new MasterLabelPage()));

		/// <summary>
		/// Gets the navigation page hosting <see cref="MasterLabelPage"/>.
		/// </summary>
		/// <value>
		/// The navigation page hosting the <see cref="MasterLabelPage"/>.
		/// </value>
		protected NavigationPage MasterLabelNavigationPage => GetOrSetTarget(ref masterLabelNavigationPageRef, () => new(new NavigationPage(MasterLabelPage)));

		/// <summary>
		/// Gets the pdf page.
		/// </summary>
		/// <value>
		/// The pdf page.
		/// </value>
		protected Views.Customs.PdfPage PdfPage => GetOrSetTarget(ref pdfPageRef, () => new(new Views.Customs.PdfPage()));

		/// <summary>
		/// Gets the web page.
		/// </summary>
		/// <value>
		/// The web page.
		/// </value>
		protected WebPage WebPage => GetOrSetTarget(ref webPageRef, () => new(new WebPage()));

		/// <summary>
		/// Gets the navigation page hosting <see cref="WebPage"/>.
		/// </summary>
		/// <value>
		/// The navigation page hosting the <see cref="WebPage"/>.
		/// </value>
		protected NavigationPage WebPageNavigationPage => GetOrSetTarget(ref webPageNavigationPageRef, () => new(new NavigationPage(WebPage)));

		/// <summary>
		/// Gets the image gallery page.
		/// </summary>
		/// <value>
		/// The image gallery page.
		/// </value>
		protected GalleryPage GalleryPage => GetOrSetTarget(ref galleryPageRef, () => new(new GalleryPage()));

		/// <summary>
		/// Gets the navigation page hosting <see cref="GalleryPage"/>.
		/// </summary>
		/// <value>
		/// The navigation page hosting the <see cref="GalleryPage"/>.
		/// </value>
		protected NavigationPage GalleryNavigationPage => GetOrSetTarget(ref galleryNavigationPageRef, () => new(new NavigationPage(GalleryPage)));

		/// <summary>
		/// Gets the page showing documents of specific types.
		/// </summary>
		/// <value>
		/// The page showing documents of specific types.
		/// </value>
		protected DocumentsPage SpecificDocumentsPage => GetOrSetTarget(ref specificDocumentsPageRef, () => new(new DocumentsPage()));

		/// <summary>
		/// Gets the page showing pending documents.
		/// </summary>
		/// <value>
		/// The page showing pending documents.
		/// </value>
		protected DocumentsPage PendingsPage => GetOrSetTarget(ref pendingsPageRef, () => new(new DocumentsPage()));

		/// <summary>
		/// Gets the page showing transferred documents.
		/// </summary>
		/// <value>
		/// The page showing transferred documents.
		/// </value>
		protected DocumentsPage TransferredsPage => GetOrSetTarget(ref transferredsPageRef, () => new(new DocumentsPage()));

		private DrivingStateInteraction DrivingStateInteraction { get; }

		/// <summary>
		/// Navigates to the previous page in the navigation stack.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task BackAsync() {
			log.Trace("++Navigating");

			// Each public navigation holds a named lock for its own method; a second call with the
			// same name while one is running returns at once instead of queuing. Calls with
			// different names are not blocked, so nested calls such as TourAsync calling
			// ToursListAsync still proceed.
			if (!LockableResource.Lock(nameof(BackAsync))) {
				return;
			}

			try {
				// Modal pages sit above the main page stack, so they are closed first; only with
				// no modal open is the regular stack popped.
				if (Application.Current.MainPage.Navigation.ModalStack.Count > 0) {
					await PopModalAsync();
				}
				else {
					// This assumes that the current main page is always the navigation page for all views except the modal presentation.
					// If this condition changes anytime it has to be altered to fit the new conditions.
					await PopAsync((Application.Current.MainPage as NavigationPage ?? (Application.Current.MainPage as MultiPage<Page>)?.CurrentPage as NavigationPage)?.Navigation);
				}
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(BackAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the company login page.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task CompanyLoginAsync() {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(CompanyLoginAsync))) {
				return;
			}

			// Clear runs before the try, so a failure in it leaves the lock held.
			Clear();

			try {
				// If AppLinkUri was called then login navigation stack was filled with company and vehicle login pages but those should not be displayed anymore
				if (LoginPage.Navigation.NavigationStack.Count > 1 && logonDataStorage.ReassociateCompany) {
					await PopToRootAsync(LoginPage.Navigation);
				}

				// The company login page is pushed only onto an empty login stack, so a root
				// already present is kept as it is.
				if (LoginPage.Navigation.NavigationStack.Count == 0) {
					await PushAsync(CompanyLoginPage, LoginPage.Navigation, modelFactory.CompanyLoginViewModel);
				}

				Application.Current.MainPage = LoginPage;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(CompanyLoginAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the vehicle login page.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task VehicleLoginAsync() {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(VehicleLoginAsync))) {
				return;
			}

			Clear();

			try {
				if (!logonDataStorage.ReassociateCompany) {
					// Company never needs to be logged in, remove company login from navigation
					await PushAsync(VehicleLoginPage, LoginPage.Navigation, modelFactory.VehicleLoginViewModel);
					// Without reassociation the company login page is removed after the vehicle
					// page is pushed, so back navigation cannot return to it.
					RemoveSafely(CompanyLoginPage, LoginPage.Navigation);
				}
				else {
					// Do not change the existing binding context which is still needed to complete the ongoing action (e.g. the deviceId is needed for pushing a new registration to the logon process)
					// Encapsulate in push and pop calls for the navigation bar to be rendered
					await PushAsync(VehicleLoginPage, LoginPage.Navigation, modelFactory.VehicleLoginViewModel, null);
					CompanyLoginPage.BindingContext = modelFactory.CompanyLoginViewModel;
					InsertSafelyBefore(CompanyLoginPage, VehicleLoginPage, LoginPage.Navigation);
				}

				Application.Current.MainPage = LoginPage;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(VehicleLoginAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the main menu page.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task MainMenuAsync() {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(MainMenuAsync))) {
				return;
			}

			try {
				// If the MainMenuPage was already set crashes appear while setting it again
				if (!MainMenuPage.Equals(Application.Current.MainPage)) {
					Application.Current.MainPage = MainMenuPage;
				}

				await HandleInAppNavigationRequestAsync(InAppNavigationUri);
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(MainMenuAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the tours list page.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task ToursListAsync() {
			await ToursListAsync(true);
		}

		/// <summary>
		/// Navigates to the tour page.
		/// </summary>
		/// <param name="tour">The tour object.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task TourAsync(ITour tour) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(TourAsync))) {
				return;
			}

			try {
				// A null tour returns inside the try, so the finally block still releases the
				// lock.
				if (tour == null) {
					return;
				}

				// Push the tour page, add stop navigates back if set
				await PushAsync(TourPage, MainMenuPage.ToursPage.Navigation, modelFactory.TourDetailsViewModel, tour.Id);

				// If the current page is the tours page then display the applinks tour otherwise tour is already displayed, return to tours list
				if (MainMenuPage.CurrentPage != MainMenuPage.ToursPage) {
					await ToursListAsync(false);
				}
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(TourAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the stop page.
		/// </summary>
		/// <param name="station">The station object.</param>
		/// <returns>The view model that displays a stop. <c>null</c> if navigation failed.</returns>
		public async Task<IStopDetailsViewModel> StopAsync(IStation station) {
			log.Trace("++Navigating");
			log.Debug($"Station id: {station?.Id}");

			if (!LockableResource.Lock(nameof(StopAsync))) {
				return null;
			}

			try {
				if (station == null) {
					return null;
				}


				// For tablets: Call TourAsync to move to correct tour and display stop in detail view on the client or
				// for mobile when the device is locked in landscape mode and the rotation state to set back to portrait
				// Putting tablet view in portrait opens layout over two pages because the devices is not recognized as Tablet as long as it is in landscape mode
				if (PageService.IsLandscape || Device.Idiom == TargetIdiom.Tablet) {
					await TourAsync(station.Tour);
					return modelFactory.TourDetailsViewModel.ActiveStopViewModel;
				}
				else {
					// Stop details are navigated to from the station list
					await PushAsync(new StopsPage(), MainMenuPage.ToursPage.Navigation, modelFactory.StopsViewModel, station.Id);
					return modelFactory.StopsViewModel.ActiveStopViewModel;
				}
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(StopAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the stop page and marks the given code if it exists.
		/// </summary>
		/// <param name="station">The station object.</param>
		/// <param name="code">The SSCC code to mark.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task StopWithSsccAsync(IStation station, string code) {
			// The null check comes before the lock, so a null station neither logs nor takes the
			// lock.
			if (station == null) {
				return;
			}

			log.Trace("++Navigating");
			log.Debug($"Station id: {station.Id}, SSCC: {code}");

			if (!LockableResource.Lock(nameof(StopWithSsccAsync))) {
				return;
			}

			try {
				// Tablets instantly display tours + stops
				var positionsViewModels = (await StopAsync(station))?.PositionsViewModels;
				if (positionsViewModels != null) {
					foreach (var positionViewModel in positionsViewModels) {
						foreach (var ssccViewModel in positionViewModel.Codes) {
							// Every code equal to the given one is marked, across all positions,
							// using default string equality.
							if (ssccViewModel.Code == code) {
								ssccViewModel.IsMarked = true;
							}
						}
					}
				}
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(StopWithSsccAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the document scanning page.
		/// </summary>
		/// <param name="scanning">The document scanning.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task<bool> ShowDocumentScanningPageAsync(IDocumentScanning scanning) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowDocumentScanningPageAsync))) {
				return false;
			}

			try {
				// The result task completes when the document scanning view model finishes, so
				// this call and its lock stay open for as long as the modal page is shown.
				await PushModalAsync(DocumentScanningNavigationPage, modelFactory.DocumentScanningViewModel, scanning);
				return await modelFactory.DocumentScanningViewModel.Result;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowDocumentScanningPageAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the messages page.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task MessagesAsync() {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(MessagesAsync))) {
				return;
			}

			try {
				MainMenuPage.CurrentPage = MainMenuPage.MessagesPage;

				// Popping the navigation is handled in the child pages
				await MainMenuAsync();
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(MessagesAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the specified page for documents in the navigation stack.
		/// </summary>
		/// <param name="viewType">The view type specifying the specific documents to display. Default is <see cref="DocumentsViewType.PendingsAndTransferreds"/>.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task DocumentsAsync(DocumentsViewType viewType = DocumentsViewType.PendingsAndTransferreds) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(DocumentsAsync))) {
				return;
			}

			try {
				if (viewType == DocumentsViewType.PendingsAndTransferreds) {
					// The combined view always starts from the root of the documents tab; the
					// single-type views are pushed onto that same tab stack instead.
					await PopToRootAsync(MainMenuPage.DocumentsPage.Navigation);
					MainMenuPage.CurrentPage = MainMenuPage.DocumentsPage;

					// Popping the navigation is handled in the child pages
					await MainMenuAsync();
				}
				else {
					// Pending only or Transferred only documents are displayed by pushing this page
					await PushAsync(SpecificDocumentsPage, MainMenuPage.DocumentsPage.Navigation, modelFactory.SpecificDocumentsViewModel, viewType);
				}
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(DocumentsAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Navigates to the settings page.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task SettingsAsync() {
			log.Trace("++Navigating");

			// This method takes no lock, unlike the other tab navigations.
			MainMenuPage.CurrentPage = MainMenuPage.SettingsPage;

			// Popping the navigation is handled in the child pages
			await MainMenuAsync();

			log.Trace("--Navigating");
		}

		/// <summary>
		/// Navigates to open the attachment.
		/// </summary>
		/// <param name="attachment">The attachment view model.</param>
		/// <param name="attachments">The attachments in the same collection.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task OpenAttachmentAsync(IAttachmentViewModel attachment, SmartObservableCollection<IAttachmentViewModel> attachments) {
			log.Trace("++Navigating");

			// The IsLocked check returns early without logging a failed Lock attempt; an empty
			// collection is rejected because the gallery needs an index into it.
			if (attachment == null || attachments == null || !attachments.Any() || LockableResource.IsLocked(nameof(OpenAttachmentAsync))) {
				return;
			}

			if (!LockableResource.Lock(nameof(OpenAttachmentAsync))) {
				return;
			}

			try {
				var attachmentFile = attachment.File;
				var mimeType = documentInteraction.GetMimeType(attachmentFile.FileName);

				// Images open in the in-app gallery; every other type goes to the platform
				// document viewer once storage permission is granted.
				if (!string.IsNullOrWhiteSpace(attachmentFile.FileName) && !string.IsNullOrWhiteSpace(mimeType) && mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)) {
					await OpenGalleryAsync(attachment, attachments);
				}
				else {
					var canOpenDocument = documentInteraction.CanOpenDocument(attachmentFile.FileName);

					if (canOpenDocument) {
						// Permission is asked only when the platform can open the file; a denial
						// shows the alert with a settings button and then the not-openable
						// message.
						canOpenDocument = await Permissions.IsStoragePermissionGrantedAsync(
							true,
							() => DisplayMessageAlertAsync(Strings.Notification_Permission_Title, Strings.Notification_Permission_Storage, Strings.Alert_Settings, Strings.Dialog_Ok));
					}

					if (canOpenDocument) {
						documentInteraction.OpenDocument(attachmentFile.FileName);
					}
					else {
						log.Warn($"Unable to open document '{attachmentFile.FileName}', MIME type='{mimeType}', FileType='{attachmentFile.Type}'.");
						await DisplayMessageAlertAsync(Strings.Dialog_Error_Caption, string.Format(Strings.Dialog_Attachment_Not_Openable, Path.GetFileName(attachmentFile.FileName)));
					}
				}
			}
			catch (Exception ex) {
				// Exceptions are logged and swallowed here, unlike the other navigations, so
				// callers never see a failure to open an attachment.
				log.Error($"Error at opening document from device storage. {ex.Message}");
			}
			finally {
				LockableResource.Release(nameof(OpenAttachmentAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Show the signature page.
		/// </summary>
		/// <param name="station">The associated station.</param>
		/// <returns><code>true</code> if transferring, <code>false</code> if not, <code>null</code> if canceled.</returns>
		public async Task<bool?> SignatureAsync(IStation station) {
			log.Trace("++Navigating");
			log.Debug($"Station id: {station?.Id}");

			if (!LockableResource.Lock(nameof(SignatureAsync))) {
				return null;
			}

			try {
				await PushModalAsync(SignatureNavigationPage, modelFactory.SignatureViewModel, station);
				// The result task stays pending until the signature page reports; true also
				// triggers an attachments refresh through the message bus.
				var result = await modelFactory.SignatureViewModel.ResultTask;
				
				if (result == true) {
					messageBus.Send("RefreshAttachments");
				}

				return result;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(SignatureAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Displays a confirmation alert.
		/// </summary>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task<bool> DisplayConfirmationAlertAsync(string title, string message) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(DisplayConfirmationAlertAsync))) {
				return false;
			}

			try {
				// Yes maps to true and No to false; a call while another confirmation is showing
				// returns false without showing anything.
				var result = await Application.Current.MainPage.DisplayAlert(title, message, Strings.Dialog_Yes, Strings.Dialog_No);
				return result;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(DisplayConfirmationAlertAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Displays a message alert.
		/// </summary>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task<bool> DisplayMessageAlertAsync(string title, string message) {
			return await DisplayMessageAlertAsync(title, message, null, Strings.Dialog_Ok);
		}

		/// <summary>
		/// Displays a message alert.
		/// </summary>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <param name="accept">The accept button text.</param>
		/// <param name="cancel">The cancel button text.</param>
		/// <returns>
		/// The task instance representing the asynchronous operation.
		/// </returns>
		public async Task<bool> DisplayMessageAlertAsync(string title, string message, string accept, string cancel) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(DisplayMessageAlertAsync))) {
				return false;
			}

			try {
				title = title?.Trim();
				// Blank titles and messages are replaced with the default error caption and text,
				// so an alert is never shown empty.
				title = string.IsNullOrWhiteSpace(title) ? Strings.Dialog_Error_Caption : title;
				message = message?.Trim();
				message = string.IsNullOrWhiteSpace(message) ? Strings.Dialog_Error_DefaultMessage : message;

				return await Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(DisplayMessageAlertAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the single choice dialog.
		/// </summary>
		/// <typeparam name="T">The type of the selectable content.</typeparam>
		/// <param name="title">The title of the dialog.</param>
		/// <param name="items">The items to choose from.</param>
		/// <param name="showCancelButton">If set to <c>true</c> then dialog contains a cancel button; otherwise no cancel button exists in dialog.</param>
		/// <param name="converterFunction">The function to convert the selectable content.</param>
		/// <returns>Whereas the specific given value was selected. Return <c>null</c> if no item was selected or operation was cancelled.</returns>
		/// <exception cref="NullReferenceException">If the items collection is <c>null</c>.</exception>
		/// <exception cref="InvalidOperationException">If the items collection is empty.</exception>
		public async Task<T> DisplaySingleChoiceDialogAsync<T>(string title, IEnumerable<T> items, bool showCancelButton = true, Func<T, string> converterFunction = null) {
			log.Trace("++Navigating");

			if (items == null || LockableResource.IsLocked(nameof(DisplaySingleChoiceDialogAsync))) {
				return default;
			}

			if (!LockableResource.Lock(nameof(DisplaySingleChoiceDialogAsync))) {
				return default;
			}

			try {
				if (converterFunction == null) {
					converterFunction = item => item.ToString();
				}

				// Items whose text is null or blank are dropped because the action sheet cannot
				// show them; if none remain, default is returned without a dialog.
				var sanitizedItems = items.Where(item => !string.IsNullOrWhiteSpace(converterFunction(item)?.ToString())).ToArray();
				if (sanitizedItems.Length == 0) {
					return default;
				}

				// Map the items and select the proper one. If more than one, or the cancel button was selected, we return null and do nothing.
				var mappedItems = sanitizedItems.Select(item => converterFunction(item)).ToArray();
				var selectedItem = await Application.Current.MainPage.DisplayActionSheet(title, showCancelButton ? Strings.Dialog_Cancel : null, null, mappedItems);
				// The cancel label is compared only when a cancel button was shown, so an item
				// whose text equals that label can still be chosen when there is no cancel button.
				if (!string.IsNullOrWhiteSpace(selectedItem) && (!showCancelButton || !Strings.Dialog_Cancel.Equals(selectedItem, StringComparison.Ordinal))) {
					// When several items map to the same text, the first of them is returned.
					return sanitizedItems.FirstOrDefault(item => converterFunction(item).Equals(selectedItem, StringComparison.Ordinal));
				}

				// Return null if the dialog was cancelled.
				return default;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(DisplaySingleChoiceDialogAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the checklist. Returns <c>null</c> if no matching checklist exists to display.
		/// </summary>
		/// <param name="checklist">The checklist to use for the initialization, if <c>null</c> the possible checklists are matched to the current tour status.</param>
		/// <returns>
		/// The storage of the checklist, <c>null</c> if no matching checklist was found instead.
		/// </returns>
		public async Task<IChecklistStorage> ShowChecklistAsync(IChecklist checklist) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowChecklistAsync))) {
				return null;
			}

			try {
				return await ShowChecklistInternalAsync(checklist);
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowChecklistAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the checklist. The checklist is determined by the keyprefix property of the checklist storage.
		/// </summary>
		/// <param name="checklistStorage">The checklist to use.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task ShowChecklistAsync(IChecklistStorage checklistStorage) {
			log.Trace("++Navigating");

			// The lock key includes KeyPrefix, so different checklists can be shown at the same
			// time but the same one cannot be opened twice; a null storage throws before the lock
			// is taken.
			if (!LockableResource.Lock($"{nameof(ShowChecklistAsync)}_{checklistStorage.KeyPrefix}")) {
				return;
			}

			try {
				await ShowChecklistInternalAsync(checklistStorage);
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release($"{nameof(ShowChecklistAsync)}_{checklistStorage.KeyPrefix}");
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the tour checklist. Returns <c>null</c> if no matching checklist exists to display.
		/// </summary>
		/// <param name="tour">The tour to use for the initialization.</param>
		/// <param name="tourFinish"><c>True</c> if the tour completed; <c>false</c> if the tour start.</param>
		/// <returns>
		/// The storage of the checklist, <c>null</c> if no matching checklist was found instead.
		/// </returns>
		public async Task<IChecklistStorage> ShowChecklistAsync(ITour tour, bool tourFinish) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowChecklistAsync))) {
				return null;
			}

			try {
				return await ShowChecklistInternalAsync((tour, tourFinish));
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowChecklistAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the station checklist. Returns <c>null</c> if no matching checklist exists to display.
		/// </summary>
		/// <param name="station">The station to use for the initialization.</param>
		/// <returns>
		/// The storage of the checklist, <c>null</c> if no matching checklist was found instead.
		/// </returns>
		public async Task<IChecklistStorage> ShowChecklistAsync(IStation station) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowChecklistAsync))) {
				return null;
			}

			try {
				return await ShowChecklistInternalAsync(station);
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowChecklistAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the order item checklist. Returns <c>null</c> if no matching checklist exists to display.
		/// </summary>
		/// <param name="position">The position to use for the initialization.</param>
		/// <returns>
		/// The storage of the checklist, <c>null</c> if no matching checklist was found instead.
		/// </returns>
		public async Task<IChecklistStorage> ShowChecklistAsync(IPosition position) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowChecklistAsync))) {
				return null;
			}

			try {

				return await ShowChecklistInternalAsync((position, false, true));
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowChecklistAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the SSCC status checklist. Returns <c>null</c> if no matching checklist exists to display.
		/// </summary>
		/// <param name="sscc">The SSCC to use for the initialization.</param>
		/// <param name="ssccStatusNumber">The SSCC status number.</param>
		/// <returns>
		/// The storage of the checklist, <c>null</c> if no matching checklist was found instead.
		/// </returns>
		public async Task<IChecklistStorage> ShowChecklistAsync(ISscc sscc, int ssccStatusNumber) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowChecklistAsync))) {
				return null;
			}

			try {
				return await ShowChecklistInternalAsync((sscc, ssccStatusNumber));
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowChecklistAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the station status checklist. Returns <c>null</c> if no matching checklist exists to display.
		/// </summary>
		/// <param name="station">The station to use for the initialization.</param>
		/// <param name="checklist">The checklist to use for the initialization, if <c>null</c> the possible checklists are matched to the current station status.</param>
		/// <returns>
		/// The storage of the checklist, <c>null</c> if no matching checklist was found instead.
		/// </returns>
		public async Task<IChecklistStorage> ShowChecklistAsync(IStation station, IChecklist checklist) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowChecklistAsync))) {
				return null;
			}

			try {
				return await ShowChecklistInternalAsync((station, checklist));
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowChecklistAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the order item dialog.
		/// </summary>
		/// <param name="position">The position to add the order item.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task ShowOrderItemDialogAsync(IPosition position) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowOrderItemDialogAsync))) {
				return;
			}

			try {
				// Check if any item type is configured, if none exist, the dialog cannot show any data and must not be displayed at all
				var vehicleConfiguration = position?.Station?.Tour?.Vehicle?.Configuration;
				var articles = vehicleConfiguration?.Articles;
				var packages = vehicleConfiguration?.Packages;
				// With no articles and no packages configured the add page would have nothing to
				// offer, so an error alert is shown instead.
				if ((articles == null || !articles.Any()) && (packages == null || !packages.Any())) {
					await DisplayMessageAlertAsync(Strings.Dialog_Error_Caption, Strings.Dialog_Add_Position_Not_Possible);
					return;
				}

				await PushModalAsync(AddItemNavigationPage, modelFactory.AddItemViewModel, position);
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowOrderItemDialogAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the scanning page.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task ShowScanningTabAsync() {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowScanningTabAsync))) {
				return;
			}

			try {
				await ShowScanningModalAsync();
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowScanningTabAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the modal scanning page if the device has a built in camera as an option.
		/// </summary>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task ShowScanningModalAsync() {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowScanningModalAsync))) {
				return;
			}

			try {
				// The scanning page opens only when a camera scanner exists and camera permission
				// is granted; otherwise the call returns silently.
				var canOpenPage = barcodeScannerManager.GetScanners(ScannerTypes.Camera).Any();
				if (canOpenPage) {
					canOpenPage = await Permissions.IsCameraPermissionGrantedAsync();
				}

				if (canOpenPage) {
					await PushModalAsync(ScanningPage, modelFactory.ScanningViewModel);
				}
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowScanningModalAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the loading-unit return page.
		/// </summary>
		/// <param name="station">The station the return should be carried out for.</param>
		/// <returns>
		/// <c>true</c> if unload was carried out. <c>false</c> if some loading-unit could not be unloaded. Otherwise <c>null</c>.
		/// </returns>
		public async Task<bool?> ShowLoadingUnitReturnAsync(IStation station) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowLoadingUnitReturnAsync))) {
				return null;
			}

			try {
				await PushModalAsync(LoadingUnitsReturnNavigationPage, modelFactory.LoadingUnitsReturnViewModel, station);
				return await modelFactory.LoadingUnitsReturnViewModel.ResultTask;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowLoadingUnitReturnAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the master label page.
		/// </summary>
		/// <param name="master">The master to show.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task ShowMasterLabelPageAsync(string master) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowMasterLabelPageAsync))) {
				return;
			}

			try {
				// If a scan page is open, it needs to be closed to see the result of a master scan.
				var hasScanner = barcodeScannerManager.GetScanners(ScannerTypes.Camera).Any();
				// With a camera scanner present the top page is popped first, which assumes the
				// scanning page is the one on top.
				if (hasScanner) {
					await BackAsync();
				}

				await PushModalAsync(MasterLabelNavigationPage, modelFactory.MasterLabelViewModel, master);
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowMasterLabelPageAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Shows the PDF document.
		/// </summary>
		/// <param name="model">The PDF document as attachment view model.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task ShowPdfDocumentAsync(IAttachmentViewModel model) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ShowPdfDocumentAsync))) {
				return;
			}

			try {
				// The attachment is set after the push, so the PDF page is first shown with a view
				// model whose UpdateAsync received null.
				await PushModalAsync(PdfPage, modelFactory.PdfViewModel, null);
				modelFactory.PdfViewModel.Attachment = model;
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ShowPdfDocumentAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Open the URI for the specified path.
		/// </summary>
		/// <param name="path">The URI path.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public Task OpenAsync(string path) {
			// The path also serves as the web page title.
			return OpenAsync(path, path);
		}

		/// <summary>
		/// Open the URI for the specified path.
		/// </summary>
		/// <param name="title">The optional title for pages that display a web page.</param>
		/// <param name="path">The URI path.</param>
		/// <returns>The task instance representing the asynchronous operation.</returns>
		public async Task OpenAsync(string title, string path) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(OpenAsync))) {
				return;
			}

			try {
				var uri = SanitizeUri(path);

				if (uri != null) {
					// Internal AppLink
					if (AppLinkUriBuilder.IsInternal(uri)) {
						await HandleInAppNavigationRequestAsync(uri);
					}
					// WebView
					else if (IsWebUri(uri) && !IsPdfUri(uri)) {
						await PushModalAsync(WebPageNavigationPage, modelFactory.WebViewModel, (title, uri));
					}
					// Browser/External
					else {
						await Launcher.OpenAsync(uri);
					}
				}
				else {
					log.Error($"The URI {path} is invalid.");
					await Application.Current.MainPage.DisplayAlert(Strings.Dialog_Error_Caption, string.Format(Strings.Dialog_UriError_Message, path), Strings.Dialog_Ok);
				}
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(OpenAsync));
				log.Trace("--Navigating");
			}
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear() {
			ClearPageAndViewModelCache();
		}

		/// <summary>
		/// Performs Uri valitdity check and sanitizes it afterwards.
		/// </summary>
		/// <param name="path">The path or Url to consider.</param>
		/// <returns>The sanitized <c>Uri</c>; <c>null</c> if Uri is not valid.</returns>
		internal static Uri SanitizeUri(string path) {
			if (string.IsNullOrWhiteSpace(path)) {
				return null;
			}

			var uri = path.ToUri();

			if (uri == null) {
				if (path.StartsWith("www.", StringComparison.CurrentCultureIgnoreCase)) {
					path = "https://" + path;
				}
				else if (path.StartsWith("//www.", StringComparison.CurrentCultureIgnoreCase)) {
					path = "https:" + path;
				}
				else if (path.StartsWith("//", StringComparison.CurrentCultureIgnoreCase)) {
					path = "https:" + path;
				}
				else {
					path = "https://" + path;
				}

				uri = path.ToUri();
			}

			if (uri != null && uri.ToString().StartsWith("file://", StringComparison.CurrentCultureIgnoreCase)) {
				path = uri.ToString().Replace("file://", "https://");
				uri = path.ToUri();
			}

			return uri;
		}

		/// <summary>
		/// Determines whether <c>uri</c> is a web resource (HTTP/HTTPS).
		/// </summary>
		/// <param name="uri">The URI to consider.</param>
		/// <returns>
		///   <c>true</c> if <c>uri</c> is a web resource; otherwise, <c>false</c>.
		/// </returns>
		internal static bool IsWebUri(Uri uri) {
			if (uri == null) {
				return false;
			}

			return uri.ToString().StartsWith("https://", StringComparison.OrdinalIgnoreCase)
				|| uri.ToString().StartsWith("http://", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Determines whether <c>uri</c> is a PDF document.
		/// </summary>
		/// <param name="uri">The URI to consider.</param>
		/// <returns>
		///   <c>true</c> if <c>uri</c> is a PDF resource; otherwise, <c>false</c>.
		/// </returns>
		internal static bool IsPdfUri(Uri uri) {
			if (uri == null) {
				return false;
			}

			// Any ".pdf" in the path counts, not just a trailing extension, so "/a.pdfx/b" also
			// matches.
			return uri.AbsolutePath.IndexOf(".pdf", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Unsets the <c>BindingContext</c> safely.
		/// </summary>
		/// <param name="bindable">The current page or view system element.</param>
		private static void UnsetBindingContextSafely(BindableObject bindable) {
			try {
				if (bindable != null) {
					bindable.BindingContext = null;
				}
			}
			catch {
				// Xamarin.Forms Bug https://github.com/xamarin/Xamarin.Forms/issues/11125
			}
		}

		/// <summary>
		/// Empty stacks are skipped so PopToRootAsync is not called with nothing on the stack.
		/// </summary>
		private static async Task PopToRootAsync(INavigation navigation) {
			if (navigation != null && navigation.NavigationStack.Any()) {
				await navigation.PopToRootAsync();
			}
		}

		private static async Task PushAsync(Page page, INavigation navigation, IViewModelBase bindingContext, object data = null) {
			// Duplicate guard: the push is skipped when the page is already on top of this stack,
			// so calling the same navigation twice in a row leaves one copy of the page and does
			// not rebind its view model.
			if (page == null || navigation == null || navigation.NavigationStack.Count > 0 && GetLastPage(navigation.NavigationStack) == page) {
				// navigation not required, navigation never needs to contain duplicates
				return;
			}

			LogNavigation(navigation, page);

			// Do not await finished navigation to maintain responsiveness, e.g. if pull-to-refresh animation should be completed fully before navigation and binding context update
			var updateTask = UpdateBindingContextAsync(page, bindingContext, data);

			// Navigation pop or internal Xamarin.Forms push differs from navigation data, that is outside the predictable Xamarin.Forms behavior due to PushAsync calls that already happened outside this service
			// Step back in navigation stack till the desired page is reached again when going back
			if (navigation.NavigationStack.Count > 0 && navigation.NavigationStack.Contains(page)) {
				// Forms behavior: PopAsync can induce less pages to be popped than desired, beware of differences in behavior between Android and iOS platforms
				while (navigation.NavigationStack.Count > 0 && GetLastPage(navigation.NavigationStack) != page) {
					await PopAsync(navigation);
				}
			}
			else {
				await navigation.PushAsync(page);
			}

			// Do not change the UI until the view model has updated (maintain responsiveness)
			await updateTask;

			LogNavigation(navigation, page);
		}

		private static async Task PushModalAsync(Page page, IViewModelBase bindingContext, object data = null) {
			var navigation = Application.Current.MainPage.Navigation;

			if (page == null || navigation == null || navigation.ModalStack.Count > 0 && GetLastPage(navigation.ModalStack) == page) {
				// navigation not required, navigation never needs to contain duplicates
				return;
			}

			LogNavigation(navigation, page);

			// Do not await finished navigation to maintain responsiveness, e.g. if pull-to-refresh animation should be completed fully before navigation and binding context update
			var updateTask = UpdateBindingContextAsync(page, bindingContext, data);

			// Navigation pop or internal Xamarin.Forms push differs from navigation data, that is outside the predictable Xamarin.Forms behavior due to PushAsync calls that already happened outside this service
			// Step back in navigation stack till the desired page is reached again when going back
			if (navigation.ModalStack.Count > 0 && navigation.ModalStack.Contains(page)) {
				// Forms behavior: PopAsync can induce less pages to be popped than desired, beware of differences in behavior between Android and iOS platforms
				while (navigation.ModalStack.Count > 0 && GetLastPage(navigation.ModalStack) != page) {
					await PopModalAsync();
				}
			}
			else {
				await navigation.PushModalAsync(page);
			}

			// Do not change the UI until the view model has updated (maintain responsiveness)
			await updateTask;

			LogNavigation(navigation, page);
		}

		private static async Task UpdateBindingContextAsync(Page page, IViewModelBase bindingContext, object data) {
			try {
				// A NavigationPage carries no binding of its own here; the call recurses into its
				// current page so the hosted content page receives the view model.
				if (page is NavigationPage navigationPage && navigationPage.CurrentPage != null) {
					await UpdateBindingContextAsync(navigationPage.CurrentPage, bindingContext, data);
				}
				else {
					// The binding context is cleared first so the page never shows stale data from
					// the previous view model while UpdateAsync runs.
					page.BindingContext = null;

					if (bindingContext != null) {
						await bindingContext.UpdateAsync(data);
						// The view model is assigned only after UpdateAsync has finished, so
						// bindings see fully loaded data; when bindingContext is null the page
						// keeps a null context.
						page.BindingContext = bindingContext;
					}
				}
			}
			catch (Exception ex) {
				// An error occurred, which we are not sure why, but it seems to be a crash occurring in the XF library.
				// We handle it here, since it is higher level than anything we are doing, so it covers the crash occurring from everywhere (e.g. scanning).
				// If the crash continues even with the catch block, it is somewhere else, and not in the part it thinks.
				log.Error("This is addressing a crash in Xamarin.Forms", ex);
			}
		}

		private static async Task PopAsync(INavigation navigation) {
			if (navigation == null || navigation.NavigationStack.Count <= 0) {
				// Pop not needed because there are no pages left to return to
				return;
			}

			LogNavigation(navigation);

			await navigation.PopAsync();

			LogNavigation(navigation);
		}

		private static async Task PopModalAsync() {
			var navigation = Application.Current.MainPage.Navigation;

			if (navigation == null || navigation.ModalStack.Count <= 0) {
				// Pop not needed because there are no pages left to return to
				return;
			}

			LogNavigation(navigation);

			await navigation.PopModalAsync();

			LogNavigation(navigation);
		}

		private static async Task PopToRootModalAsync() {
			var navigation = Application.Current.MainPage.Navigation;

			if (navigation == null) {
				return;
			}

			LogNavigation(navigation);

			// The loop checks the count again after each pop because one pop may remove more or
			// fewer pages than expected.
			while (navigation.ModalStack.Count > 0) {
				// Forms behavior: PopAsync can induce more pages to be popped than desired, beware of differences in behavior between Android and iOS platforms
				await PopModalAsync();
			}

			LogNavigation(navigation);
		}

		private static void InsertSafelyBefore(Page page, Page before, INavigation navigation) {
			try {
				if (!navigation.NavigationStack.Contains(page) && navigation.NavigationStack.Contains(before)) {
					navigation.InsertPageBefore(page, before);
				}
			}
			catch {
				// Xamarin.Forms Bug https://github.com/xamarin/Xamarin.Forms/issues/11125
			}
		}

		private static void RemoveSafely(Page page, INavigation navigation) {
			try {
				if (navigation.NavigationStack.Contains(page)) {
					navigation.RemovePage(page);
				}
			}
			catch {
				// Xamarin.Forms Bug https://github.com/xamarin/Xamarin.Forms/issues/11125
			}
		}

		private static void LogNavigation(INavigation navigation, Page page = null) {
			if (navigation != null) {
				if (page != null) {
					log.Debug($"ModalStack {navigation.ModalStack.Count} NavigationStack {navigation.NavigationStack.Count} Page {page}");
				}
				else {
					log.Debug($"ModalStack {navigation.ModalStack.Count} NavigationStack {navigation.NavigationStack.Count}");
				}
			}
		}

		/// <summary>
		/// Returns null for an empty or null list, which never equals a real page.
		/// </summary>
		private static Page GetLastPage(IReadOnlyList<Page> list) {
			if (list == null || list.Count <= 0) {
				return null;
			}

			return list[^1];
		}

		/// <summary>
		/// Pages are cached through weak references, so a page that is no longer referenced
		/// elsewhere may be collected and is rebuilt by the creator on the next access. The strong
		/// reference returned here keeps the target alive for the caller.
		/// </summary>
		private static T GetOrSetTarget<T>(ref WeakReference<T> reference, Func<WeakReference<T>> creator) where T : class {
			var existing = GetTarget(reference);
			if (existing == null) {
				// The creator wraps a freshly created page, and GetTarget is called while the new
				// page is still held by nothing but that reference. The strong local returned from
				// it keeps the page alive from then on.
				reference = creator.Invoke();
				existing = GetTarget(reference);
			}

			return existing;
		}

		private static T GetTarget<T>(WeakReference<T> reference) where T : class {
			if (reference != null && reference.TryGetTarget(out var target)) {
				return target;
			}

			return null;
		}

		/// <summary>
		/// Binding contexts are detached before the references are dropped so cached pages stop
		/// holding the old view models; the view model factory is then cleared as well, so both are
		/// rebuilt on next use.
		/// </summary>
		private void ClearPageAndViewModelCache() {
			UnsetBindingContextSafely(GetTarget(addItemPageRef));
			UnsetBindingContextSafely(GetTarget(addItemNavigationPageRef));
			UnsetBindingContextSafely(GetTarget(galleryPageRef));
			UnsetBindingContextSafely(GetTarget(galleryNavigationPageRef));
			// The company login, vehicle login, document scanning and login navigation page
			// references are not reset here, so those instances survive Clear and keep their login
			// stack.
			UnsetBindingContextSafely(GetTarget(mainMenuPageRef));
			UnsetBindingContextSafely(GetTarget(scanningPageRef));
			UnsetBindingContextSafely(GetTarget(signaturePageRef));
			UnsetBindingContextSafely(GetTarget(signatureNavigationPageRef));
			UnsetBindingContextSafely(GetTarget(tourPageRef));
			UnsetBindingContextSafely(GetTarget(loadingUnitsReturnPageRef));
			UnsetBindingContextSafely(GetTarget(loadingUnitsReturnNavigationPageRef));
			UnsetBindingContextSafely(GetTarget(masterLabelPageRef));
			UnsetBindingContextSafely(GetTarget(masterLabelNavigationPageRef));
			UnsetBindingContextSafely(GetTarget(webPageRef));
			UnsetBindingContextSafely(GetTarget(webPageNavigationPageRef));
			UnsetBindingContextSafely(GetTarget(pdfPageRef));
			UnsetBindingContextSafely(GetTarget(specificDocumentsPageRef));
			UnsetBindingContextSafely(GetTarget(pendingsPageRef));
			UnsetBindingContextSafely(GetTarget(transferredsPageRef));

			addItemPageRef = null;
			addItemNavigationPageRef = null;
			galleryPageRef = null;
			galleryNavigationPageRef = null;
			mainMenuPageRef = null;
			scanningPageRef = null;
			signaturePageRef = null;
			signatureNavigationPageRef = null;
			tourPageRef = null;
			loadingUnitsReturnPageRef = null;
			loadingUnitsReturnNavigationPageRef = null;
			masterLabelPageRef = null;
			masterLabelNavigationPageRef = null;
			webPageRef = null;
			webPageNavigationPageRef = null;
			pdfPageRef = null;
			specificDocumentsPageRef = null;
			pendingsPageRef = null;
			transferredsPageRef = null;

			modelFactory.Clear(false);
		}

		/// <summary>
		/// The tours tab is popped to its root only when popToRoot is set; TourAsync passes false
		/// to keep the tour page it has just pushed.
		/// </summary>
		private async Task ToursListAsync(bool popToRoot) {
			log.Trace("++Navigating");

			if (!LockableResource.Lock(nameof(ToursListAsync))) {
				return;
			}

			try {
				// Pop navigation when from sublevel page, not when already on top level to not destroy animation
				if (popToRoot) {
					await PopToRootAsync(MainMenuPage.ToursPage.Navigation);
				}

				MainMenuPage.CurrentPage = MainMenuPage.ToursPage;
				await MainMenuAsync();
			}
			catch (Exception ex) {
				log.Error($"{ex}");
				throw;
			}
			finally {
				LockableResource.Release(nameof(ToursListAsync));
				log.Trace("--Navigating");
			}
		}

		private async Task OpenGalleryAsync(IAttachmentViewModel attachment, SmartObservableCollection<IAttachmentViewModel> attachments) {
			log.Trace("++Navigating");

			// The gallery receives the whole collection along with the index of the attachment, so
			// paging starts at the tapped image.
			await PushModalAsync(GalleryNavigationPage, modelFactory.GalleryViewModel, (attachments, attachments.IndexOf(attachment)));

			log.Trace("--Navigating");
		}

		/// <summary>
		/// A new checklist view model is created per call and disposed on leaving the using block,
		/// which happens only after the result task has completed. Returns null when the view model
		/// reports that it cannot open the given data.
		/// </summary>
		private async Task<IChecklistStorage> ShowChecklistInternalAsync(object data) {
			using (var viewModel = await modelFactory.CreateViewModelAsync<IChecklistViewModel>()) {
				if (viewModel.CanOpen(data)) {
					// A new ChecklistPage and NavigationPage are built each time rather than
					// cached, so the duplicate check in PushModalAsync never matches them.
					await PushModalAsync(new NavigationPage(new ChecklistPage()), viewModel, data);

					var result = await viewModel.ResultTask;

					return result;
				}

				return null;
			}
		}

		private async Task HandleInAppNavigationRequestAsync(Uri uri) {
			// Resetting first means a URI set while this request is being processed is not lost,
			// and a URI already handled is not handled again by the next MainMenuAsync.
			InAppNavigationUri = null;

			if (string.IsNullOrEmpty(uri?.Host)) {
				return;
			}

			// The host part names the navigation target and is parsed case-insensitively; an
			// unknown host matches no enum value and the request is dropped.
			if (Enum.TryParse<InAppNavigationType>(uri.Host, true, out var navigationType)) {
				// Uri.Host contains the AppLink name, e.g. stop => navigationType is InAppNavigationType.Stop
				switch (navigationType) {
					case InAppNavigationType.Tours: {
						await ToursListAsync();
						break;
					}
					case InAppNavigationType.Messages: {
						await MessagesAsync();
						break;
					}
					case InAppNavigationType.Documents: {
						await DocumentsAsync();
						break;
					}
					case InAppNavigationType.Settings: {
						await SettingsAsync();
						break;
					}
					case InAppNavigationType.Tour: {
						// Open the tour specified by the AppLink
						if (!AppLinkUriBuilder.TryGetTourIdentifier(uri, out var tourIdentifier)) {
							break;
						}

						// A tour id that matches no tour gives null, and TourAsync then returns
						// without navigating; the start/finish command below is skipped in that
						// case too.
						var tour = tourDataRepository.AccessTourData()?.FirstOrDefault(t => t.Id == tourIdentifier);
						await TourAsync(tour);

						// Execute the start/finished command if parameter was set
						if (tour == null || !AppLinkUriBuilder.TryGetTourStatus(uri, out var tourStatus)) {
							break;
						}

						// Only Started and Finished can be applied through a link; any other
						// parsed status is logged and ignored.
						if (tourStatus != TourStatus.Started && tourStatus != TourStatus.Finished) {
							log.Error($"Invalid tour status {tourStatus} supplied by query parameters.");
							break;
						}

						// Started maps to true and Finished to false for the shared start/end
						// command.
						var isTourStart = tourStatus == TourStatus.Started;
						modelFactory.TourDetailsViewModel.TourStartEndCommand.Execute(isTourStart);

						break;
					}
					case InAppNavigationType.Stop: {
						// Open the stop specified by the AppLink
						if (!AppLinkUriBuilder.TryGetTourStopIdentifiers(uri, out var tourIdentifier, out var stopIdentifier)) {
							break;
						}

						var tour = tourDataRepository.AccessTourData()?.FirstOrDefault(t => t.Id == tourIdentifier);
						await TourAsync(tour);

						var station = tour?.Stations?.FirstOrDefault(s => s.Id == stopIdentifier);
						// StopAsync returns null for a null station or when its lock is held, in
						// which case no status is applied.
						var viewmodel = await StopAsync(station);

						// Execute the status command if parameter was set
						if (viewmodel == null || !AppLinkUriBuilder.TryGetStationStatus(uri, out var stationStatus)) {
							break;
						}

						await viewmodel.TrySetStatusAsync(stationStatus);

						break;
					}
					case InAppNavigationType.ExternalNavigation: {
						// Open the station external navigation specified by the AppLink
						if (!AppLinkUriBuilder.TryGetTourStopIdentifiers(uri, out var tourIdentifier, out var stopIdentifier)) {
							break;
						}

						// This case matches on CarloTourNr and CarloStationId rather than on Id as
						// the Tour and Stop cases do, and does not navigate to the tour before
						// opening external navigation.
						var tour = tourDataRepository.AccessTourData()?.FirstOrDefault(t => t.CarloTourNr == tourIdentifier);
						var station = tour?.Stations?.FirstOrDefault(s => s.CarloStationId == stopIdentifier);
						if (station == null) {
							break;
						}

						modelFactory.StopDetailsViewModel.OpenExternalNavigationCommand.Execute(NavigationTarget.FromStation(station));
						break;
					}
					case InAppNavigationType.Startup: {
						// Open the startup page
						await MainMenuAsync();
						break;
					}
				}
			}
		}
	}
}
