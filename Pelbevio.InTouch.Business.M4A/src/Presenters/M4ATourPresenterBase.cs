/*
 * Base presenter for tour screens. It resolves the current tour, station, checklist and checklist
 * item from the parameter bundle through the bundle proxy and internet communication services, and
 * keeps wrapper objects until the bundle resolves to something else. Services are bound in the
 * constructor and arrive later through OnServiceConnect. SynchronizationOccurred runs once both
 * communication and the bundle proxy are present, and again on every synchronization event.
 * Station status changes go through one StationStatusPresenter at a time. Activity results with
 * request code 2016020901 or 1009 carry a status and a checklist number, and they lead to a status
 * change for the current station.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Pelbevio.Mobile.Common.Business;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Contracts.ObjectModel;

namespace Pelbevio.InTouch.Business.M4A.Presenters {
    /// <summary>
    /// Subclasses supply SynchronizationOccurred and FileAdded. Until OnServiceConnect has
    /// delivered the bundle proxy and communication, the bundle-based properties below return null.
    /// </summary>
    public abstract class M4ATourPresenterBase : M4APresenter {
        private IInTouchConfiguration innerClientConfiguration;
        private StationStatusPresenter stationStatusPresenter;
        private IChecklist checklist;
        private IChecklistItem checklistItem;
        private IStationStorage stationStorage;
        /// <summary>
        /// Wrapper that the Tour property rebuilds whenever the bundle resolves to a different
        /// tour.
        /// </summary>
        private PresentationTour tourCache;
        /// <summary>
        /// Wrapper that the Station property rebuilds whenever the bundle resolves to a different
        /// station.
        /// </summary>
        private PresentationStation stationCache;

        protected IPresentationStation Station {
            get {
                var station = this.GetStationFromBundle(this.GetParameterBundle());
                // The bundle is read again on every access. The cache is dropped when no station
                // resolves or the resolved station differs from the wrapped one, so a changed
                // StationId in the bundle is picked up.
                if (station == null || this.stationCache?.Station != station) {
                    this.stationCache = null;
                }

                if (station != null && this.stationCache == null) {
                    // Reading this.Tour here may itself rebuild the tour cache before the station
                    // wrapper is created.
                    this.stationCache = new PresentationStation(station, this.Tour);
                }

                return this.stationCache;
            }
        }

        protected IPresentationTour Tour {
            get {
                var tour = this.GetTourFromBundle(this.GetParameterBundle());
                if (tour == null || this.tourCache?.Tour != tour) {
                    this.tourCache = null;
                }

                if (tour != null && this.tourCache == null) {
                    // Each new tour wrapper gets the station storage for that tour's id.
                    this.tourCache = new PresentationTour(tour, this.Communication.GetStationStorage(tour.Id));
                }

                return this.tourCache;
            }
        }

        protected IChecklist ChecklistFromBundle {
            get {
                // The result is cached only when it is non-null. A failed lookup is retried on
                // each access, but a found checklist is kept even if the bundle changes later.
                if (this.checklist == null) {
                    long checklistNumber = this.BundleProxy.GetLong(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber");
                    this.checklist = this.ClientConfiguration?.GetChecklistByNumber(checklistNumber);
                }

                return this.checklist;
            }
        }

        protected IChecklistItem ChecklistItemFromBundle {
            get {
                if (this.checklistItem == null) {
                    long checklistitemNumber = this.BundleProxy.GetLong(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.ChecklistitemNumber");
                    // A number of zero or below means no item. The item is matched by Number
                    // inside the bundle's checklist, and a null result is retried on the next
                    // access.
                    if (checklistitemNumber > 0 && this.ChecklistFromBundle != null) {
                        this.checklistItem = this.ChecklistFromBundle.Items.FirstOrDefault(i => i.Number == checklistitemNumber);
                    }
                }

                return this.checklistItem;
            }
        }

        protected IStationStorage StationStorage {
            get {
                // Obtained once and kept. Unlike Tour, this is not refreshed when the bundle later
                // points to another tour.
                if (this.stationStorage == null && this.Tour != null) {
                    this.stationStorage = this.Communication.GetStationStorage(this.Tour.Id);
                }

                return this.stationStorage;
            }
        }

        protected IM4ABundleProxy BundleProxy { get; private set; }

        protected IInternetCommunication Communication { get; private set; }

        protected IFileStorage FileStorage { get; private set; }

        protected bool IsDisposed { get; private set; }

        protected IInTouchConfiguration ClientConfiguration {
            get {
                if (this.innerClientConfiguration == null) {
                    if (this.Communication != null) {
                        this.innerClientConfiguration = this.Communication.AccessConfiguration();
                    }

                    // A warning is logged on every access while no configuration is available,
                    // because nothing is cached until a non-null value arrives.
                    if (this.innerClientConfiguration == null) {
                        this.Log.WarnFormat("ClientConfiguration cannot get configuration {0}", this.Communication);
                    }
                }

                return this.innerClientConfiguration;
            }
        }

        /// <summary>
        /// check strict status order, when needed increment status, based on right and edit possibility
        /// </summary>
        internal protected static UserRights CalculateUserRight(bool editPossible, bool strictStatusOrder, UserRights userRight, ref StationStatus currentStatus, StationStatus strictAllowedStatus) {
            // Example with strictAllowedStatus equal to the current status: Clear increments the
            // status and returns Clear. ReadOnly with edit possible and strict order also
            // increments and returns ReadOnly. Any other right returns Try without an increment.
            // If the statuses differ, that other right becomes ReadOnly.
            var strictMatches = currentStatus == strictAllowedStatus;
            // Clear is checked before editPossible, so it is kept, and can advance the status,
            // even when editing is impossible.
            if (userRight == UserRights.Clear) {
                if (strictMatches) {
                    currentStatus++;
                }

                return UserRights.Clear;
            }

            if (!editPossible) {
                return UserRights.ReadOnly;
            }

            // Without strict order, the given right is returned unchanged and the status is never
            // advanced.
            if (!strictStatusOrder) {
                return userRight;
            }

            if (userRight == UserRights.ReadOnly) {
                if (strictMatches) {
                    currentStatus++;
                }

                return UserRights.ReadOnly;
            }

            // Under strict order, any right other than Clear or ReadOnly is allowed only at
            // exactly the permitted status, and is then returned as Try.
            if (!strictMatches) {
                return UserRights.ReadOnly;
            }

            return UserRights.Try;
        }

        /// <summary>
        /// The three services are requested here and delivered asynchronously through
        /// OnServiceConnect, so the properties can still be null right after construction.
        /// </summary>
        protected M4ATourPresenterBase(IM4AInteraction interaction, IM4AServiceProvider serviceProvider): base(interaction, serviceProvider) {
            this.BindService<IM4ABundleProxy>();
            this.BindService<IFileStorage>();
            this.BindService<IInternetCommunication>();
        }

        /// <summary>
        /// No file storage is bound here, so FileStorage stays null and no FileAdded hook is set
        /// unless an IFileStorage connection arrives.
        /// </summary>
        protected M4ATourPresenterBase(M4APresenter presenter): base(presenter) {
            this.BindService<IM4ABundleProxy>();
            this.BindService<IInternetCommunication>();
        }

        /// <summary>
        /// A running status presenter is finished first, so its Finished handler is detached and it
        /// is disposed. IsDisposed is set last, and the synchronization handler and
        /// OnActivityResult then ignore late calls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (this.stationStatusPresenter != null) {
                // The null sender and args are fine because StatusPresenterFinished does not read
                // them.
                this.StatusPresenterFinished(null, null);
            }

            this.UnbindService(this.Communication);
            this.UnbindService(this.BundleProxy);
            this.UnbindService(this.FileStorage);

            this.IsDisposed = true;
        }

        protected IChecklistStorage PostionStorageProvider(IPosition arg, IChecklist checklist) {
            // The storage key is a path of station id, transport order number and position number.
            // For example, 12, 345 and 6 combine to "12/345/6" where the separator is '/'.
            return this.Communication.GetChecklistStorage(Path.Combine(arg.StationId.ToString(), arg.TransportOrderNumber.ToString(), arg.PosNumber.ToString()), StorageType.WorkProgress, checklist);
        }

        protected abstract void SynchronizationOccurred();

        protected abstract void FileAdded();

        /// <summary>
        /// Only the tour id is stored; GetTourFromBundle resolves it back against the current tour
        /// data.
        /// </summary>
        protected object CreateTourBundle(IPresentationTour tour) {
            var bundle = this.BundleProxy.Create();
            this.BundleProxy.PutInt(bundle, "Pelbevio.InTouch.Presentation.M4A.TourId", tour.Id);
            return bundle;
        }

        /// <summary>
        /// Carries both the tour id and the station id, as GetStationFromBundle expects.
        /// </summary>
        protected object CreateStationBundle(IPresentationStation station) {
            var bundle = this.BundleProxy.Create();
            this.BundleProxy.PutInt(bundle, "Pelbevio.InTouch.Presentation.M4A.TourId", station.PresentationTour.Id);
            this.BundleProxy.PutInt(bundle, "Pelbevio.InTouch.Presentation.M4A.StationId", station.Id);
            return bundle;
        }

        protected IStation GetStationFromBundle(object bundle) {
            var tour = this.GetTourFromBundle(bundle);
            if (tour != null) {
                int stationId = this.BundleProxy.GetInt(bundle, "Pelbevio.InTouch.Presentation.M4A.StationId");
                // Returns null when the resolved tour has no station with that id.
                return tour.Stations.FirstOrDefault(s => s.Id == stationId);
            }

            return null;
        }

        protected void SetStationsStatus(IEnumerable<IPresentationStation> stations, StationStatus stationStatus, bool confirmed) {
            // Finishing any running status presenter first keeps a single one active and detaches
            // its handler before the field is overwritten.
            if (this.stationStatusPresenter != null) {
                this.StatusPresenterFinished(null, null);
            }

            this.stationStatusPresenter = new StationStatusPresenter(this, stations, stationStatus, confirmed);
            // The handler is attached before Start, so cleanup still runs if Start raises Finished
            // at once.
            this.stationStatusPresenter.Finished += this.StatusPresenterFinished;
            this.stationStatusPresenter.Start();
        }

        /// <summary>
        /// Same as the overload above, with the two extra strings passed on to
        /// StationStatusPresenter.
        /// </summary>
        protected void SetStationsStatus(IEnumerable<IPresentationStation> stations, StationStatus stationStatus, bool confirmed, string wab1, string wab2) {
            if (this.stationStatusPresenter != null) {
                this.StatusPresenterFinished(null, null);
            }

            this.stationStatusPresenter = new StationStatusPresenter(this, stations, stationStatus, confirmed, wab1, wab2);
            this.stationStatusPresenter.Finished += this.StatusPresenterFinished;
            this.stationStatusPresenter.Start();
        }

        protected override void OnServiceDisconnect(Type serviceType, object service) {
            if (typeof(IInternetCommunication) == serviceType && this.Communication != null) {
                // The handler is detached before the reference is dropped, so the disconnected
                // service no longer calls into this presenter.
                this.Communication.SynchronizationOccurred -= this.CommunicationSynchronizationOccurred;
                this.Communication = null;
                return;
            }

            if (typeof(IM4ABundleProxy) == serviceType && this.BundleProxy != null) {
                this.BundleProxy = null;
                return;
            }

            if (typeof(IFileStorage) == serviceType && this.FileStorage != null) {
                // Each branch acts only when the matching property is set, so a repeated
                // disconnect does nothing.
                this.FileStorage.FileAdded -= this.CommunicationOnFileAdded;
                this.FileStorage = null;
            }
        }

        protected override void OnServiceConnect(Type serviceType, object service) {
            if (typeof(IInternetCommunication) == serviceType) {
                this.Communication = (IInternetCommunication)service;
                this.Communication.SynchronizationOccurred += this.CommunicationSynchronizationOccurred;
                // SynchronizationOccurred runs when the second of communication and the bundle
                // proxy arrives, in either order, because resolving the tour needs both.
                if (this.BundleProxy != null) {
                    this.SynchronizationOccurred();
                }
            } else if (typeof(IM4ABundleProxy) == serviceType) {
                this.BundleProxy = (IM4ABundleProxy)service;
                if (this.Communication != null) {
                    this.SynchronizationOccurred();
                }
            } else if (typeof(IFileStorage) == serviceType) {
                this.FileStorage = (IFileStorage)service;
                // A file storage connection only subscribes; CommunicationOnFileAdded then
                // forwards each added file to FileAdded.
                this.FileStorage.FileAdded += this.CommunicationOnFileAdded;
            }
        }

        protected override void OnActivityResult(bool resultCode, int requestCode, object resultBundle) {
            this.Log.DebugFormat("OnActivityResult {0} {1} {2}", resultCode, requestCode, resultBundle);
            // Only the two request codes are handled. A null result bundle or a disposed presenter
            // ends the call after a warning.
            if ((requestCode != 2016020901 && requestCode != 1009) || resultBundle == null || this.IsDisposed) {
                this.Log.Warn($"OnActivityResult diffirent code or empty result requestCode {requestCode} resultBundle{resultBundle} IsDisposed {this.IsDisposed}");
                return;
            }

            if (this.BundleProxy == null) {
                this.Log.DebugFormat("OnActivityResult no bundle {0} {1} {2}", resultCode, requestCode, resultBundle);
                // Without the bundle proxy the result cannot be read yet, so it is re-posted to
                // the UI thread with the same resultCode. It repeats until the proxy is
                // connected or the presenter is disposed.
                this.RunOnUiThread(() => this.OnActivityResult(resultCode, requestCode, resultBundle));
            } else {
                base.OnActivityResult(resultCode, requestCode, resultBundle);
                // The status and checklist number are read from the result bundle, not from the
                // parameter bundle.
                var stationStatus = (StationStatus)this.BundleProxy.GetInt(resultBundle, "Pelbevio.InTouch.Presentation.M4A.StationStaus");
                var checklistNumber = this.BundleProxy.GetLong(resultBundle, "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber");
                var checklist = this.ClientConfiguration?.GetChecklistByNumber(checklistNumber);
                if (checklist == null) {
                    // something wrong with result bundle.
                    this.Log.WarnFormat("OnActivityResult unknown checklist {0}", checklistNumber);
                    return;
                }

                // A false resultCode blocks the status change only for a mandatory checklist; for
                // other checklists the status is still applied.
                if (!resultCode && checklist.IsMandatory) {
                    this.Log.WarnFormat("OnActivityResult mandatory checklist not finished {0}", checklistNumber);
                    return;
                }

                // The status is applied to the current station only, passed as unconfirmed.
                this.SetStationsStatus(new[] { this.Station }, stationStatus, false);
            }
        }

        private ITour GetTourFromBundle(object bundle) {
            // The error is logged and null returned when the bundle, the proxy or communication is
            // missing; callers treat null as "no tour".
            if (bundle == null || this.BundleProxy == null || this.Communication == null) {
                this.Log.ErrorFormat("GetTourFromBundle bundle = {0} bundleProxy = {1} Communication = {2}",
                    bundle,
                    this.BundleProxy,
                    this.Communication);
                return null;
            }

            int tourId = this.BundleProxy.GetInt(bundle, "Pelbevio.InTouch.Presentation.M4A.TourId");
            // The tour id is matched against the current tour data on every call, so the result
            // reflects the latest synchronization; no match gives null.
            return this.Communication.AccessTourData().FirstOrDefault(t => t.Id == tourId);
        }

        private void CommunicationSynchronizationOccurred(object sender, EventArgs e) {
            // Events can still arrive after Dispose, so they are ignored once IsDisposed is set.
            if (this.IsDisposed) {
                this.Log.Info("CommunicationSynchronizationOccurred on disposed object.");
                return;
            }

            this.Log.Info("CommunicationSynchronizationOccurred");
            this.SynchronizationOccurred();
        }

        /// <summary>
        /// Assumes a status presenter is running; every caller in this class checks the field
        /// first. An override must call this base to detach and dispose it.
        /// </summary>
        protected virtual void StatusPresenterFinished(object sender, EventArgs e) {
            this.stationStatusPresenter.Finished -= this.StatusPresenterFinished;
            this.stationStatusPresenter.Dispose();
            this.stationStatusPresenter = null;
        }

        /// <summary>
        /// The added file itself is not passed on; subclasses only learn that a file was added.
        /// </summary>
        private void CommunicationOnFileAdded(object sender, IFile file) {
            this.FileAdded();
        }
    }
}
