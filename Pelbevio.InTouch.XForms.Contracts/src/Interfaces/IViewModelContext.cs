/*
 * Bundles the services a view model works with: navigation, the view model factory, tour, data and
 * message repositories with a change trigger, and network state and GPS. It also holds station
 * status and checklist helpers, document interaction, attachments, file storage, and barcode
 * scanner and collector. Login process and storage, driving status, audio recording, a message
 * bus, configuration, camera scanning, theme, device, the available navigation apps and thumbnails
 * complete it. Its events carry data refreshes, connectivity and GPS state, positions, scanning
 * state and completed scans, so all of these can be followed from this one object.
 */
using System;
using System.Collections.Generic;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IViewModelContext
    {
        INavigationService NavigationService { get; }
        IViewModelFactory ViewModelFactory { get; }
        ITourDataRepository TourDataRepository { get; }
        IDataRepository DataRepository { get; }
        IDataRepositoryChangeTrigger DataRepositoryChangeTrigger { get; }
        INetworkState NetworkState { get; }
        /// <summary>
        /// On Android the IGps registered as a single instance is the GpsProvider, whose Position
        /// and GpsState follow the platform position listener.
        /// </summary>
        IGps Gps { get; }
        IStationStatusHelper StationStatusHelper { get; }
        IDocumentInteraction DocumentInteraction { get; }
        IAttachmentsFactory AttachmentsFactory { get; }
        IFileStorage FileStorage { get; }
        ICheckListHelper CheckListHelper { get; }
        IBarcodeScannerManager BarcodeScannerManager { get; }
        IBarcodeCollector BarcodeCollector { get; }
        ILogOnProcess LogOnProcess { get; }
        ILogOnDataStorage LogOnDataStorage { get; }
        IDrivingStatus DrivingStatus { get; }
        IMessageDataRepository MessageDataRepository { get; }
        IAudioRecorder AudioRecorder { get; }
        IMessageBus MessageBus { get; }
        IConfigurationProvider ConfigurationProvider { get; }
        ICameraScanner CameraScanner { get; }
        IThemeUtils ThemeUtils { get; }
        IDevice Device { get; }
        IList<INavigationApplication> AvailableNavigationApps { get; }
        IThumbnailService ThumbnailService { get; }
        event EventHandler<SynchronizationEventArgs> DataRefreshed;
        event EventHandler<ConnectivityStateChangedEventArgs> ConnectivityStateChanged;
        event EventHandler<GpsStateChangedEventArgs> GpsStateChanged;
        event EventHandler<PositionChangedEventArgs> PositionChanged;
        event EventHandler<ValueEventArgs<ScanningStates>> ScanningStateChanged;
        /// <summary>
        /// The scanned code arrives as the string value of ValueEventArgs.
        /// </summary>
        event EventHandler<ValueEventArgs<string>> ScanCompleted;
    }
}
