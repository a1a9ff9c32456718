/*
 * Gathers the services that view models need behind one object and republishes six events from
 * four of them. Each service is held as a Lazy, so it is only built when its property is first
 * read. The constructor wires the data repository, network state, GPS and barcode collector events
 * to private forwarders. Each forwarder hands its event to a weak event manager under the public
 * event's name, which is the same key the add and remove accessors store handlers under. Because
 * the constructor subscribes to those four sources, they are created as soon as the context is,
 * while the other services stay unbuilt until used.
 */
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.Mobile.Contracts;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using PositionChangedEventArgs = Pelbevio.Mobile.Contracts.PositionChangedEventArgs;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// View models can use this as a single dependency. Subscribers to its events are held weakly,
    /// so a view model that is no longer referenced elsewhere can be collected even though this
    /// context stays alive.
    /// </summary>
    public class ViewModelContext : IViewModelContext
    {
        /// <summary>
        /// Every dependency is a Lazy. The first read of its Value runs the factory and later reads
        /// return the same instance, so each property below yields one shared service per context.
        /// </summary>
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IViewModelFactory> viewModelFactory;
        private readonly Lazy<ITourDataRepository> tourDataRepository;
        private readonly Lazy<IDataRepository> dataRepository;
        private readonly Lazy<INetworkState> networkState;
        private readonly Lazy<IGps> gps;
        private readonly Lazy<IStationStatusHelper> stationStatusHelper;
        private readonly Lazy<IDocumentInteraction> documentInteraction;
        private readonly Lazy<IAttachmentsFactory> attachmentsFactory;
        private readonly Lazy<IFileStorage> fileStorage;
        private readonly Lazy<ICheckListHelper> checkListHelper;
        private readonly Lazy<IBarcodeScannerManager> barcodeScannerManager;
        private readonly Lazy<IBarcodeCollector> barcodeCollector;
        private readonly Lazy<ILogOnProcess> logOnProcess;
        private readonly Lazy<ILogOnDataStorage> logOnDataStorage;
        private readonly Lazy<IDrivingStatus> drivingStatus;
        private readonly Lazy<IMessageDataRepository> messageDataRepository;
        private readonly Lazy<IAudioRecorder> audioRecorder;
        private readonly Lazy<IMessageBus> messageBus;
        private readonly Lazy<IConfigurationProvider> configurationProvider;
        private readonly Lazy<ICameraScanner> cameraScanner;
        private readonly Lazy<IThemeUtils> themeUtils;
        private readonly Lazy<IDataRepositoryChangeTrigger> dataRepositoryChangeTrigger;
        private readonly Lazy<IDevice> device;
        private readonly Lazy<IKeyboardManager> keyboardManager;
        private readonly Lazy<IList<INavigationApplication>> availableNavigationApps;
        private readonly Lazy<IThumbnailService> thumbnailService;
        private readonly Lazy<IDataSynchronizer> dataSynchronizer;

        /// <summary>
        /// Stores the subscribers of all six public events, keyed by event name, without keeping
        /// those subscribers alive.
        /// </summary>
        private readonly WeakEventManager weakEventManager = new WeakEventManager();

        /// <summary>
        /// Takes the twenty-eight dependencies in the same order as the fields. No argument is
        /// checked for null, so a null Lazy fails with a NullReferenceException when its property
        /// is first read, or at once for the four sources subscribed below.
        /// </summary>
        public ViewModelContext(
            Lazy<INavigationService> navigationService,
            Lazy<IViewModelFactory> viewModelFactory,
            Lazy<ITourDataRepository> tourDataRepository,
            Lazy<IDataRepository> dataRepository,
            Lazy<INetworkState> networkState,
            Lazy<IGps> gps,
            Lazy<IStationStatusHelper> stationStatusHelper,
            Lazy<IDocumentInteraction> documentInteraction,
            Lazy<IAttachmentsFactory> attachmentsFactory,
            Lazy<IFileStorage> fileStorage,
            Lazy<ICheckListHelper> checkListHelper,
            Lazy<IBarcodeScannerManager> barcodeScannerManager,
            Lazy<IBarcodeCollector> barcodeCollector,
            Lazy<ILogOnProcess> logOnProcess,
            Lazy<ILogOnDataStorage> logOnDataStorage,
            Lazy<IDrivingStatus> drivingStatus,
            Lazy<IMessageDataRepository> messageDataRepository,
            Lazy<IAudioRecorder> audioRecorder,
            Lazy<IMessageBus> messageBus,
            Lazy<IConfigurationProvider> configurationProvider,
            Lazy<ICameraScanner> cameraScanner,
            Lazy<IThemeUtils> themeUtils,
            Lazy<IDataRepositoryChangeTrigger> dataRepositoryChangeTrigger,
            Lazy<IDevice> device,
            Lazy<IKeyboardManager> keyboardManager,
            Lazy<IList<INavigationApplication>> availableNavigationApps,
            Lazy<IThumbnailService> thumbnailService,
            Lazy<IDataSynchronizer> dataSynchronizer)
        {
            this.navigationService = navigationService;
            this.viewModelFactory = viewModelFactory;
            this.tourDataRepository = tourDataRepository;
            this.dataRepository = dataRepository;
            this.networkState = networkState;
            this.gps = gps;
            this.stationStatusHelper = stationStatusHelper;
            this.documentInteraction = documentInteraction;
            this.attachmentsFactory = attachmentsFactory;
            this.fileStorage = fileStorage;
            this.checkListHelper = checkListHelper;
            this.barcodeScannerManager = barcodeScannerManager;
            this.barcodeCollector = barcodeCollector;
            this.logOnProcess = logOnProcess;
            this.logOnDataStorage = logOnDataStorage;
            this.drivingStatus = drivingStatus;
            this.messageDataRepository = messageDataRepository;
            this.audioRecorder = audioRecorder;
            this.messageBus = messageBus;
            this.configurationProvider = configurationProvider;
            this.cameraScanner = cameraScanner;
            this.themeUtils = themeUtils;
            this.dataRepositoryChangeTrigger = dataRepositoryChangeTrigger;
            this.device = device;
            this.keyboardManager = keyboardManager;
            this.availableNavigationApps = availableNavigationApps;
            this.thumbnailService = thumbnailService;
            this.dataSynchronizer = dataSynchronizer;

            // These subscriptions must follow the field assignments, because each property reads
            // its Lazy field and would otherwise dereference null. They also force DataRepository,
            // NetworkState, Gps and BarcodeCollector to be created here, so any exception from
            // those factories escapes the constructor. No handler attached here is removed
            // anywhere in this class.
            DataRepository.DataRefreshed += this.OnDataRefreshed;
            NetworkState.ConnectivityStateChanged += this.OnConnectivityStateChanged;
            Gps.GpsStateChanged += this.OnGpsStateChanged;
            Gps.PositionChanged += this.OnPositionChanged;
            BarcodeCollector.ScanningStateChanged += this.OnScanningStateChanged;
            BarcodeCollector.ScanCompleted += this.OnScanCompleted;
        }

        /// <summary>
        /// The accessors pass the handler to the weak manager, which records it under the calling
        /// member's name, here DataRefreshed. The forwarder must raise the event with that exact
        /// name or the handlers never run. Remove only detaches a delegate equal to one that was
        /// added. The five events below follow the same pattern.
        /// </summary>
        public event EventHandler<Pelbevio.InTouch.Contracts.DataAccess.SynchronizationEventArgs> DataRefreshed
        {
            add => this.weakEventManager.AddEventHandler(value);
            remove => this.weakEventManager.RemoveEventHandler(value);
        }

        public event EventHandler<ConnectivityStateChangedEventArgs> ConnectivityStateChanged
        {
            add => this.weakEventManager.AddEventHandler(value);
            remove => this.weakEventManager.RemoveEventHandler(value);
        }

        public event EventHandler<GpsStateChangedEventArgs> GpsStateChanged
        {
            add => this.weakEventManager.AddEventHandler(value);
            remove => this.weakEventManager.RemoveEventHandler(value);
        }

        public event EventHandler<PositionChangedEventArgs> PositionChanged
        {
            add => this.weakEventManager.AddEventHandler(value);
            remove => this.weakEventManager.RemoveEventHandler(value);
        }

        public event EventHandler<ValueEventArgs<ScanningStates>> ScanningStateChanged
        {
            add => this.weakEventManager.AddEventHandler(value);
            remove => this.weakEventManager.RemoveEventHandler(value);
        }

        public event EventHandler<ValueEventArgs<string>> ScanCompleted
        {
            add => this.weakEventManager.AddEventHandler(value);
            remove => this.weakEventManager.RemoveEventHandler(value);
        }

        /// <summary>
        /// Each read goes through Lazy.Value, so the first read of a property builds that service,
        /// and any exception from its factory surfaces at that read. Later reads return the cached
        /// instance.
        /// </summary>
        public INavigationService NavigationService => this.navigationService.Value;

        public IViewModelFactory ViewModelFactory => this.viewModelFactory.Value;

        public ITourDataRepository TourDataRepository => this.tourDataRepository.Value;

        public IDataRepository DataRepository => this.dataRepository.Value;

        public INetworkState NetworkState => this.networkState.Value;

        public IGps Gps => this.gps.Value;

        public IStationStatusHelper StationStatusHelper => this.stationStatusHelper.Value;

        public IDocumentInteraction DocumentInteraction => this.documentInteraction.Value;

        public IAttachmentsFactory AttachmentsFactory => this.attachmentsFactory.Value;

        public IFileStorage FileStorage => this.fileStorage.Value;

        public ICheckListHelper CheckListHelper => this.checkListHelper.Value;

        public IBarcodeScannerManager BarcodeScannerManager => this.barcodeScannerManager.Value;

        public IBarcodeCollector BarcodeCollector => this.barcodeCollector.Value;

        public ILogOnProcess LogOnProcess => this.logOnProcess.Value;

        public ILogOnDataStorage LogOnDataStorage => this.logOnDataStorage.Value;

        public IDrivingStatus DrivingStatus => this.drivingStatus.Value;

        public IMessageDataRepository MessageDataRepository => this.messageDataRepository.Value;

        public IAudioRecorder AudioRecorder => this.audioRecorder.Value;

        public IMessageBus MessageBus => this.messageBus.Value;

        public IConfigurationProvider ConfigurationProvider => this.configurationProvider.Value;

        public ICameraScanner CameraScanner => this.cameraScanner.Value;

        public IThemeUtils ThemeUtils => this.themeUtils.Value;

        public IDataRepositoryChangeTrigger DataRepositoryChangeTrigger => this.dataRepositoryChangeTrigger.Value;

        public IDevice Device => this.device.Value;

        public IKeyboardManager KeyboardManager => this.keyboardManager.Value;

        /// <summary>
        /// The same list instance is handed to every caller, so adding or removing entries through
        /// one view model changes what all the others see.
        /// </summary>
        public IList<INavigationApplication> AvailableNavigationApps => this.availableNavigationApps.Value;

        public IThumbnailService ThumbnailService => this.thumbnailService.Value;

        public IDataSynchronizer DataSynchronizer => this.dataSynchronizer.Value;

        /// <summary>
        /// Passes the repository's event on unchanged, keeping the original sender rather than this
        /// context, to the handlers stored under DataRefreshed. Handlers run on whichever thread
        /// raised the source event, because nothing here switches to the UI thread.
        /// </summary>
        private void OnDataRefreshed(object sender, Pelbevio.InTouch.Contracts.DataAccess.SynchronizationEventArgs e) => this.weakEventManager.HandleEvent(sender, e, nameof(this.DataRefreshed));

        /// <summary>
        /// Sender and arguments from the network state service reach subscribers as they were
        /// raised.
        /// </summary>
        private void OnConnectivityStateChanged(object sender, ConnectivityStateChangedEventArgs e) => this.weakEventManager.HandleEvent(sender, e, nameof(this.ConnectivityStateChanged));

        private void OnGpsStateChanged(object sender, GpsStateChangedEventArgs e) => this.weakEventManager.HandleEvent(sender, e, nameof(this.GpsStateChanged));

        /// <summary>
        /// Position updates are relayed one for one. Each update from the GPS source produces one
        /// call to every live subscriber and no filtering is done here.
        /// </summary>
        private void OnPositionChanged(object sender, PositionChangedEventArgs e) => this.weakEventManager.HandleEvent(sender, e, nameof(this.PositionChanged));

        /// <summary>
        /// As with the other forwarders, the name given to HandleEvent must equal the event's own
        /// name. Using nameof keeps the two in step if the event is renamed. The ValueEventArgs of
        /// string is handed on as received.
        /// </summary>
        private void OnScanCompleted(object sender, ValueEventArgs<string> e) => this.weakEventManager.HandleEvent(sender, e, nameof(this.ScanCompleted));

        /// <summary>
        /// Scanning state changes from the barcode collector are forwarded under
        /// ScanningStateChanged. Subscribers that have already been collected are skipped by the
        /// weak manager rather than kept alive.
        /// </summary>
        private void OnScanningStateChanged(object sender, ValueEventArgs<ScanningStates> e) => this.weakEventManager.HandleEvent(sender, e, nameof(this.ScanningStateChanged));
    }
}
