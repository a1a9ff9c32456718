/*
 * Wraps one stored station for the presentation layer, passing most properties straight through to
 * the wrapped IStation so that reads and writes act on that same object. A few members add rules
 * of their own: Status hides Canceled, the local planned times fall back to converted values, and
 * Tour can only be read, through PresentationTour. The status-change checks combine the
 * configuration taken from the parent tour's vehicle with the tour's ordered station list, and
 * walk back to earlier stations recursively. The file queries filter the company file list of the
 * vehicle by tour number, TaNr and CarloStationId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
  public class PresentationStation : IPresentationStation
  {
    /// <summary>
    /// The wrapped station that every pass-through property reads and writes, so changes made here
    /// show on the same IStation object held elsewhere.
    /// </summary>
    private readonly IStation station;

    // Members of the current service contracts, taken from the station.
    public IEnumerable<long> TransportOrdersAll => this.station.TransportOrdersAll;

    public IEnumerable<ICheckListData> CheckListData => this.station.CheckListData;

    public bool? PreventScan { get => this.station.PreventScan; set => this.station.PreventScan = value; }

    public bool? PreventNewStatus { get => this.station.PreventNewStatus; set => this.station.PreventNewStatus = value; }

    /// <summary>
    /// Taken once in the constructor from the parent tour's vehicle. LastStatus, IsFinished and
    /// CanStationStatusChange use this copy, while CanStrictStatusChange reads the configuration
    /// from the tour again on each call.
    /// </summary>
    private readonly IInTouchConfiguration configuration;

    /// <summary>
    /// The owning tour, used for its status, its ordered station list and its vehicle's company
    /// files.
    /// </summary>
    private readonly IPresentationTour parentTour;

    /// <summary>
    /// Both arguments are stored as given; parentTour and its Vehicle must be non-null because the
    /// constructor dereferences them to fetch the configuration.
    /// </summary>
    public PresentationStation(IStation station, IPresentationTour parentTour)
    {
      this.station = station;
      this.parentTour = parentTour;
      this.configuration = this.parentTour.Vehicle.Configuration;
    }

    public int Id
    {
      get
      {
        return this.station.Id;
      }

      set
      {
        this.station.Id = value;
      }
    }

    public int TourId
    {
      get
      {
        return this.station.TourId;
      }

      set
      {
        this.station.TourId = value;
      }
    }

    public long TaNr
    {
      get
      {
        return this.station.TaNr;
      }

      set
      {
        this.station.TaNr = value;
      }
    }

    public StationStatus Status
    {
      get
      {
        // A Canceled station reads back as NotStarted, so IsFinished, CanStrictStatusChange and
        // ToString all see NotStarted for it, while the setter stores Canceled unchanged.
        return this.station.Status == StationStatus.Canceled ? StationStatus.NotStarted : this.station.Status;
      }

      set
      {
        this.station.Status = value;
      }
    }

    public string Country
    {
      get
      {
        return this.station.Country;
      }

      set
      {
        this.station.Country = value;
      }
    }

    public string Zip
    {
      get
      {
        return this.station.Zip;
      }

      set
      {
        this.station.Zip = value;
      }
    }

    public string City
    {
      get
      {
        return this.station.City;
      }

      set
      {
        this.station.City = value;
      }
    }

    public string Street
    {
      get
      {
        return this.station.Street;
      }

      set
      {
        this.station.Street = value;
      }
    }

    public string ContactName
    {
      get
      {
        return this.station.ContactName;
      }

      set
      {
        this.station.ContactName = value;
      }
    }

    public string ContactTelephone
    {
      get
      {
        return this.station.ContactTelephone;
      }

      set
      {
        this.station.ContactTelephone = value;
      }
    }

    public string ContactMobile
    {
      get
      {
        return this.station.ContactMobile;
      }

      set
      {
        this.station.ContactMobile = value;
      }
    }

    public string ContactCompany
    {
      get
      {
        return this.station.ContactCompany;
      }

      set
      {
        this.station.ContactCompany = value;
      }
    }

    public short Cycle
    {
      get
      {
        return this.station.Cycle;
      }

      set
      {
        this.station.Cycle = value;
      }
    }

    public DateTime? PlannedFrom
    {
      get
      {
        return this.station.PlannedFrom;
      }

      set
      {
        this.station.PlannedFrom = value;
      }
    }

    public DateTime? PlannedTo
    {
      get
      {
        return this.station.PlannedTo;
      }

      set
      {
        this.station.PlannedTo = value;
      }
    }

    public DateTime? LocalPlannedFrom
    {
      get
      {
        var local = this.station.LocalPlannedFrom;
        // With no stored local value, PlannedFrom converted to local time is used instead; if
        // PlannedFrom is also null, GetValueOrDefault yields the default DateTime, which is
        // converted, so the getter does not return null then.
        return local ?? this.station.PlannedFrom.GetValueOrDefault().ToLocalTime();
      }

      set
      {
        this.station.LocalPlannedFrom = value;
      }
    }

    public DateTime? LocalPlannedTo
    {
      get
      {
        var local = this.station.LocalPlannedTo;
        // Same fallback as LocalPlannedFrom, using PlannedTo.
        return local ?? this.station.PlannedTo.GetValueOrDefault().ToLocalTime();
      }

      set
      {
        this.station.LocalPlannedTo = value;
      }
    }

    public StationType Type
    {
      get
      {
        return this.station.Type;
      }

      set
      {
        this.station.Type = value;
      }
    }

    public short Group
    {
      get
      {
        return this.station.Group;
      }

      set
      {
        this.station.Group = value;
      }
    }

    public IDetailXml Detail
    {
      get
      {
        return this.station.Detail;
      }

      set
      {
        this.station.Detail = value;
      }
    }

    public IDetailXml SignatureData
    {
      get
      {
        return this.station.SignatureData;
      }

      set
      {
        this.station.SignatureData = value;
      }
    }

    public decimal? Latitude
    {
      get
      {
        return this.station.Latitude;
      }

      set
      {
        this.station.Latitude = value;
      }
    }

    public decimal? Longitude
    {
      get
      {
        return this.station.Longitude;
      }

      set
      {
        this.station.Longitude = value;
      }
    }

    public long CarloStationId
    {
      get
      {
        return this.station.CarloStationId;
      }

      set
      {
        this.station.CarloStationId = value;
      }
    }

    public string Caption
    {
      get
      {
        return this.station.Caption;
      }

      set
      {
        this.station.Caption = value;
      }
    }

    public string DescLine1
    {
      get
      {
        return this.station.DescLine1;
      }

      set
      {
        this.station.DescLine1 = value;
      }
    }

    public string DescLine2
    {
      get
      {
        return this.station.DescLine2;
      }

      set
      {
        this.station.DescLine2 = value;
      }
    }

    public string[] DescLines
    {
      get
      {
        return this.station.DescLines;
      }

      set
      {
        this.station.DescLines = value;
      }
    }

    public string Wab1
    {
      get
      {
        return this.station.Wab1;
      }

      set
      {
        this.station.Wab1 = value;
      }
    }

    public string Wab2
    {
      get
      {
        return this.station.Wab2;
      }

      set
      {
        this.station.Wab2 = value;
      }
    }

    public int? Weight
    {
      get
      {
        return this.station.Weight;
      }

      set
      {
        this.station.Weight = value;
      }
    }

    public DateTime? CreationTimestamp
    {
      get
      {
        return this.station.CreationTimestamp;
      }

      set
      {
        this.station.CreationTimestamp = value;
      }
    }

    public DateTime? LastChangeTimestamp
    {
      get
      {
        return this.station.LastChangeTimestamp;
      }

      set
      {
        this.station.LastChangeTimestamp = value;
      }
    }

    public IEnumerable<IPosition> Positions
    {
      get
      {
        return this.station.Positions;
      }
    }

    public IEnumerable<ILoadingUnit> LoadingUnits
    {
      get
      {
        return this.station.LoadingUnits;
      }
    }

    public IEnumerable<IStation> AssociatedStations
    {
      get
      {
        return this.station.AssociatedStations;
      }
    }

    public long[] AssociatedStationsIds
    {
      get
      {
        return this.station.AssociatedStationsIds;
      }

      set
      {
        this.station.AssociatedStationsIds = value;
      }
    }

    public long[] TransportOrders
    {
      get
      {
        return this.station.TransportOrders;
      }

      set
      {
        this.station.TransportOrders = value;
      }
    }

    public ITour Tour
    {
      get
      {
        // Returns the parent presentation tour, not the wrapped station's own tour; setting it
        // throws, as the parent link is a readonly field fixed at construction.
        return this.PresentationTour;
      }

      set
      {
        throw new InvalidOperationException("Use PresentationTour");
      }
    }

    public IEnumerable<IStationStatus> StationStatuses
    {
      get
      {
        return this.station.StationStatuses;
      }
    }

    public IStationExtraInfo ExtraInfo
    {
      get
      {
        return this.station.ExtraInfo;
      }

      set
      {
        this.station.ExtraInfo = value;
      }
    }

    public IReportValue[] DefaultReportValues
    {
      get
      {
        return this.station.DefaultReportValues;
      }

      set
      {
        this.station.DefaultReportValues = value;
      }
    }

    public long? ConfigurationType
    {
      get
      {
        return this.station.ConfigurationType;
      }

      set
      {
        this.station.ConfigurationType = value;
      }
    }

    public string ConfigurationName
    {
      get
      {
        return this.station.ConfigurationName;
      }

      set
      {
        this.station.ConfigurationName = value;
      }
    }

    public bool? ProblemReported
    {
      get
      {
        return this.station.ProblemReported;
      }

      set
      {
        this.station.ProblemReported = value;
      }
    }

    public IPresentationTour PresentationTour => this.parentTour;

    public StationStatus LastStatus
    {
      get
      {
        // A station whose Status equals this configured final status counts as finished.
        return this.configuration.GetLastStatus();
      }
    }

    public IStation Station
    {
      get
      {
        return this.station;
      }
    }

    public bool IsFinished()
    {
      // Compares the Canceled-mapped Status, so a canceled station counts as finished only if the
      // configured last status is NotStarted.
      return this.Status == this.LastStatus;
    }

    /// <summary>
    /// The tour must be Running and this station a TransferPoint or Station. When
    /// TourOrderCanChange is set, that is enough. Otherwise the nearest earlier station of those
    /// two types must be at the last status or have a problem reported, and must itself pass this
    /// check.
    /// </summary>
    public bool CanStationStatusChange()
    {
      if (this.configuration == null)
      {
        return false;
      }

      // A true TourOrderCanChange skips the check on earlier stations below; nextStatus is the
      // configuration's last status.
      var strictStatus = this.configuration.TourOrderCanChange;
      var nextStatus = this.configuration.GetLastStatus();
      if (this.parentTour.Status != TourStatus.Running)
      {
        return false;
      }

      if (this.Type != StationType.TransferPoint && this.Type != StationType.Station)
      {
        return false;
      }

      if (strictStatus)
      {
        return true;
      }

      // OrderedStations can leave out finished stations when ShowFinishedStation is off, so the
      // search below only sees stations still in that list. If this station is not found, index
      // equals the list length and the search starts from the last entry.
      var orderedStations = this.PresentationTour.OrderedStations;
      var index = orderedStations.TakeWhile(s => s.Id != this.Id).Count();
      var previous = index > 0 ? orderedStations[index - 1] : null;

      // Walks back until a TransferPoint or Station is found or index reaches 0; the first step
      // reads the same entry again. Example: list A(Station), B(other type), C(this): index 2
      // gives B, index 1 gives B again, index 0 gives A, and the loop stops.
      while (index > 0 &&
             (previous == null || (previous.Type != StationType.TransferPoint && previous.Type != StationType.Station)))
      {
        previous = orderedStations[--index];
      }

      // If no earlier TransferPoint or Station exists, because this station is first or the loop
      // stopped at index 0 on another type, the change is allowed.
      if (previous == null || (index < 0 || (previous.Type != StationType.TransferPoint && previous.Type != StationType.Station)))
      {
        return true;
      }

      // Recursing into the earlier station means the whole chain back to the first qualifying
      // station must allow changes. Continuing the example: if A has ProblemReported true, A's own
      // check finds no earlier station and returns true, so C may change.
      return previous.Status == nextStatus || previous.ProblemReported == true ? previous.CanStationStatusChange() : false;
    }

    /// <summary>
    /// Picture files are matched on type, the tour's CarloTourNr, TaNr and CarloStationId. No match
    /// gives NotAvailable, any file not Finished gives NotTransmitted (Cancelled ones included),
    /// and otherwise the result is Finished.
    /// </summary>
    public TransmissionStatus GetPicturesStatus()
    {
      // check if are there not transmitted pictures
      var files = this.PresentationTour.Vehicle.Company.Files.Where(f => f.Type == FileType.Picture && f.ToNr == this.PresentationTour.CarloTourNr && f.TaNr == this.TaNr && f.StationId == this.CarloStationId).ToArray();
      if (files.Any())
      {
        if (files.Any(file => file.Transmitted != TransmissionStatus.Finished))
        {
          return TransmissionStatus.NotTransmitted;
        }

        return TransmissionStatus.Finished;
      }

      return TransmissionStatus.NotAvailable;
    }

    public TransmissionStatus GetSignaturesStatus()
    { 
      // Same matching and result rules as GetPicturesStatus, applied to signature files.
      var files = this.PresentationTour.Vehicle.Company.Files.Where(f => f.Type == FileType.Signature && f.ToNr == this.PresentationTour.CarloTourNr && f.TaNr == this.TaNr && f.StationId == this.CarloStationId).ToArray();
      if (files.Any())
      {
        if (files.Any(file => file.Transmitted != TransmissionStatus.Finished))
        {
          return TransmissionStatus.NotTransmitted;
        }

        return TransmissionStatus.Finished;
      }

      return TransmissionStatus.NotAvailable;
    }

    public IFile SignatureFile()
    {
      // First non-Cancelled signature file for this station, or null when there is none.
      return this.PresentationTour.Vehicle.Company.Files.FirstOrDefault(f => f.Type == FileType.Signature && f.Transmitted != TransmissionStatus.Cancelled && f.ToNr == this.PresentationTour.CarloTourNr && f.TaNr == this.TaNr && f.StationId == this.CarloStationId);
    }

    public IEnumerable<IFile> Pictures()
    {
      // Unlike GetPicturesStatus, this leaves out Cancelled files and files with a blank FileName;
      // the result is copied into a list, so later changes to the company files do not alter it.
      return this.PresentationTour.Vehicle.Company.Files.Where(f => f.Type == FileType.Picture && f.Transmitted != TransmissionStatus.Cancelled && f.ToNr == this.PresentationTour.CarloTourNr && f.TaNr == this.TaNr && f.StationId == this.CarloStationId && !string.IsNullOrWhiteSpace(f.FileName)).ToList();
    }

    public IEnumerable<IFileEx> CarloDocuments()
    {
      // Documents are matched only on TaNr and Finished transmission, not on tour number or
      // station id, so stations sharing a TaNr get the same documents. Cast throws
      // InvalidCastException for a match that does not implement IFileEx.
      return this.PresentationTour.Vehicle.Company.Files.Where(f => f.Type == FileType.Document && f.Transmitted == TransmissionStatus.Finished && f.TaNr == this.TaNr).Cast<IFileEx>().ToList();
    }

    /// <summary>
    /// A null configuration fails, and a Hidden status fails with a log entry. Canceled targets and
    /// setups without strict order pass. Otherwise the requested status must equal the configured
    /// next status after the current Status. The log may be null.
    /// </summary>
    public bool CanStrictStatusChange(StationStatus stationStatus, Mobile.Contracts.Logger.ILog log)
    {
      var configuration = this.PresentationTour.Vehicle.Configuration;
      if (configuration == null)
      {
        return false;
      }

      if (configuration.GetUserRight(stationStatus) == UserRights.Hidden)
      {
        log?.ErrorFormat("CanStrictStatusChange try to change to hidden status {0} {1}", this, stationStatus);
        return false;
      }

      if (!configuration.GetStrictStatusOrderIntendedValue() || stationStatus == StationStatus.Canceled)
      {
        return true;
      }

      // Uses the Canceled-mapped Status, so a canceled station is checked as if it were
      // NotStarted.
      var nextStatus = configuration.GetNextStatus(this.Status);

      if (nextStatus != stationStatus)
      {
        log?.ErrorFormat("CanStrictStatusChange status diffirent then next station Id {0} status to set{1} nextStatus {2}", this, stationStatus, nextStatus);
        return false;
      }

      return true;
    }

    public override string ToString()
    {
      return
        $"PresentationStation id {this.Id} Type: {this.Type} TaNr {this.TaNr} CarloId {this.CarloStationId} Status {this.Status} Configuration {this.ConfigurationType} {this.ConfigurationName}";
    }
  }
}
