using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Sends data to and receives data from the web service. Results arrive through events rather
    /// than return values, and sync repeats after each SynchronizationInterval.
    /// </summary>
    public interface IInternetCommunication
    {
        event EventHandler SynchronizationOccurred;

        event EventHandler SynchronizationFailed;

        event EventHandler<LogOnFinishedEventArgs> LogOnFinished;

        event EventHandler<LogOnFinishedEventArgs> VerifyCompanyFinished;

        event EventHandler<LogOnFinishedEventArgs> CheckDuplicatedFinished;

        /// <summary>
        /// Raised when the server no longer accepts the session.
        /// </summary>
        event EventHandler SessionExpired;

        /// <summary>
        /// Gets or sets the interval between the end of the previous synchronization attempt and the beginning of the next one.
        /// </summary>
        /// <value>
        /// The synchronization interval.
        /// </value>
        TimeSpan SynchronizationInterval
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether client is logged in.
        /// </summary>
        bool LoggedIn
        {
            get;
        }

        /// <summary>
        /// Gets a value indicating whether client is offline.
        /// </summary>
        bool Offline
        {
            get;
        }

        /// <summary>
        /// Gets a value indicating when the last successfull data send occurred.
        /// </summary>
        DateTime LastSynchronization
        {
            get;
        }

        /// <summary>
        /// Sends company, driver and vehicle login to webservice and verifies received vehicle session id.
        /// </summary>
        /// <returns>If session id was confirmed or not - can be queried with LoggedIn property.</returns>
        Task BeginLogOn(int company, int companyPin,string vehicleLogin, string driverLogin, int vehiclePin, string device, string sim, string version, bool forceLogin = false);

        /// <summary>
        /// Calls the web service 'VerifyCompany'. To check if company id and pin matches.
        /// </summary>
        /// <param name="company"></param>
        /// <param name="companyPin"></param>
        /// <returns></returns>
        Task BeginVerifyCompany(int company, int companyPin);

        /// <summary>
        /// Calls the web service 'CheckDuplicatedLogin'. To check if the vehicle and driver is already logged in.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="companyPin"></param>
        /// <param name="vehicleLogin"></param>
        /// <param name="driverLogin"></param>
        /// <param name="vehiclePin"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        Task BeginCheckDuplicatedLogin(int companyId, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin, string device);

        /// <summary>
        /// Returns a counter that changes whenever data is modified.
        /// </summary>
        int GetModificationCounter();

        /// <summary>
        /// StartDataSynchronization begins the periodic cycle. TriggerDataSynchronization asks for
        /// one run right away.
        /// </summary>
        void StartDataSynchronization();

        void TriggerDataSynchronization();

        void LogOut();

        IVehicleSession GetVehicleSession();

        IInTouchConfiguration AccessConfiguration();

        IEnumerable<ITour> AccessTourData();

        IEnumerable<ITour> AccessTourToConfirm();

        /// <summary>
        /// Returns the last driving state and, through since, the time it started.
        /// </summary>
        DrivingState GetLastDrivingPeriod(out DateTime since);

        void SetTourStatus(ITour tour, TourStatus newTourStatus, IChecklistStorage checkList);

        /// <summary>
        /// The wab1 and wab2 values go with the detail XML and the checklist; the two-argument
        /// overload sets only the status.
        /// </summary>
        void SetStationStatus(IStation station, StationStatus newStationStatus, string detailXml, string wab1 = "", string wab2 = "", IChecklistStorage storage = null);

        void SetStationStatus(IStation station, StationStatus newStatus);

        void SetErrorStatus(IStation station, string errorText);

        void AcknowledgeTour(int tourId);

        void AcknowledgeMessage(Guid id);

        IMessage CreateNewMessage(string message);

        IEnumerable<IMessage> AccessMessageData();

        /// <summary>
        /// Returns false when the station has no report. url and reportStorage are out values
        /// either way.
        /// </summary>
        bool GetHtmlReport(IStation station, out string url, out IReportStorage reportStorage);

        bool IsHtmlReportAvailable(IStation station, out string reportName);

        /// <summary>
        /// Web service URLs are stored per company id.
        /// </summary>
        void SetWebServiceUrl(int companyId, string url);

        string GetWebServiceUrl(int companyId);

        IChecklistStorage GetChecklistStorage(string id, StorageType storageType, IChecklist checklist);

        IStationStorage GetStationStorage(int tourId);

        ILoadingUnitsStorage GetLoadingUnitsStorage(int stationId);

        /// <summary>
        /// Builds messages from the checklist storage, using the string provider for text.
        /// </summary>
        void CreateNewMessageFromChecklist(Guid id, IChecklistStorage storage, ILocalStringProvider stringProvider);
    }
}
