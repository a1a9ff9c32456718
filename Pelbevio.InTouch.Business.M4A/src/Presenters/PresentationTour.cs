/*
 * Wraps one stored tour for the presentation layer. It passes most properties through to the ITour
 * and exposes its stations as PresentationStation wrappers, sorted by an order kept in
 * IStationStorage. The wrapped list is cached and rebuilt only when the storage version changes.
 * Before that, the storage is checked against the tour, and an order that no longer matches is
 * cleared and saved. Callers get stations through OrderedStations, which can hide finished ones,
 * or through AllStations; the raw Stations getter and both status lists throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
  public class PresentationTour : IPresentationTour
  {
    private readonly ITour tour;

    // Members of the current service contracts, taken from the tour.
    public IEnumerable<ICheckListData> CheckListData => this.tour.CheckListData;

    public TourReceiptStatus StatusReceipt { get => this.tour.StatusReceipt; set => this.tour.StatusReceipt = value; }

    /// <summary>
    /// Holds the per-station order and a version number; GetOrderedStations reads both on every
    /// call.
    /// </summary>
    private readonly IStationStorage stationStorage;
    /// <summary>
    /// Taken once from the tour's vehicle; only ShowFinishedStation is read here, so it must be
    /// non-null whenever finished stations are filtered out.
    /// </summary>
    private readonly IInTouchConfiguration configuration;

    /// <summary>
    /// Cached wrappers in stored order, each created with this tour as its parent.
    /// </summary>
    private IList<IPresentationStation> stations;

    /// <summary>
    /// The storage version the cached list was built from; a mismatch forces a rebuild.
    /// </summary>
    private int orderVersion;

    public PresentationTour(ITour tour, IStationStorage stationStorage)
    {
      this.tour = tour;
      this.stationStorage = stationStorage;
      this.configuration = this.tour.Vehicle.Configuration;
    }

    public int Id
    {
      get
      {
        return this.tour.Id;
      }

      set
      {
        this.tour.Id = value;
      }
    }

    public long CarloTourNr
    {
      get
      {
        return this.tour.CarloTourNr;
      }

      set
      {
        this.tour.CarloTourNr = value;
      }
    }

    public int VehicleId
    {
      get
      {
        return this.tour.VehicleId;
      }

      set
      {
        this.tour.VehicleId = value;
      }
    }

    public string Description
    {
      get
      {
        return this.tour.Description;
      }

      set
      {
        this.tour.Description = value;
      }
    }

    public TourStatus Status
    {
      get
      {
        return this.tour.Status;
      }

      set
      {
        this.tour.Status = value;
      }
    }

    public string Trailer
    {
      get
      {
        return this.tour.Trailer;
      }

      set
      {
        this.tour.Trailer = value;
      }
    }

    public bool Changed
    {
      get
      {
        return this.tour.Changed;
      }

      set
      {
        this.tour.Changed = value;
      }
    }

    public bool NeedsConfirmation
    {
      get
      {
        return this.tour.NeedsConfirmation;
      }

      set
      {
        this.tour.NeedsConfirmation = value;
      }
    }

    public long CarloReferenceNumber
    {
      get
      {
        return this.tour.CarloReferenceNumber;
      }

      set
      {
        this.tour.CarloReferenceNumber = value;
      }
    }

    public DateTime? PlannedFrom
    {
      get
      {
        return this.tour.PlannedFrom;
      }

      set
      {
        this.tour.PlannedFrom = value;
      }
    }

    public DateTime? PlannedTo
    {
      get
      {
        return this.tour.PlannedTo;
      }

      set
      {
        this.tour.PlannedTo = value;
      }
    }

    public DateTime? LocalPlannedFrom
    {
      get
      {
        var local = this.tour.LocalPlannedFrom;
        return local ?? this.tour.PlannedFrom.GetValueOrDefault().ToLocalTime();
      }

      set
      {
        this.tour.LocalPlannedFrom = value;
      }
    }

    public DateTime? LocalPlannedTo
    {
      get
      {
        var local = this.tour.LocalPlannedTo;
        return local ?? this.tour.PlannedTo.GetValueOrDefault().ToLocalTime();
      }

      set
      {
        this.tour.LocalPlannedTo = value;
      }
    }

    public DateTime LastChangeTimestamp
    {
      get
      {
        return this.tour.LastChangeTimestamp;
      }
    }

    public int? Driver1Id
    {
      get
      {
        return this.tour.Driver1Id;
      }

      set
      {
        this.tour.Driver1Id = value;
      }
    }

    public int? Driver2Id
    {
      get
      {
        return this.tour.Driver2Id;
      }

      set
      {
        this.tour.Driver2Id = value;
      }
    }

    public int? Driver3Id
    {
      get
      {
        return this.tour.Driver3Id;
      }

      set
      {
        this.tour.Driver3Id = value;
      }
    }

    public ITourExtraInfo ExtraInfo
    {
      get
      {
        return this.tour.ExtraInfo;
      }

      set
      {
        this.tour.ExtraInfo = value;
      }
    }

    public IEnumerable<IStation> Stations
    {
      get
      {
        // Throws so that callers use OrderedStations or AllStations, which return the wrapped and
        // sorted stations.
        throw new InvalidOperationException("Use orderedStations");
      }
    }

    public IEnumerable<IStationStatus> StationStatuses
    {
      get
      {
        throw new NotImplementedException("intentionally");
      }
    }

    public IVehicle Vehicle
    {
      get
      {
        return this.tour.Vehicle;
      }

      set
      {
        this.tour.Vehicle = value;
      }
    }

    public IEnumerable<ITourStatus> TourStatuses
    {
      get
      {
        throw new NotImplementedException("intentionally");
      }
    }

    public IPresentationStation[] OrderedStations
    {
      get
      {
        // Each read runs GetOrderedStations again and copies the result into a new array.
        return this.GetOrderedStations(false).ToArray();
      }
    }

    public IPresentationStation[] AllStations
    {
      get
      {
        return this.GetOrderedStations(true).ToArray();
      }
    }

    public string StartDestination
    {
      // City of the first station in full order, finished ones included; an empty string when
      // there are no stations or that City is null.
      get { return this.GetOrderedStations(true).FirstOrDefault()?.City ?? string.Empty; }
    }

    public string EndDestination
    {
      get { return this.GetOrderedStations(true).LastOrDefault()?.City ?? string.Empty; }
    }

    public ITour Tour
    {
      get { return this.tour; }
    }

    private IEnumerable<IPresentationStation> GetOrderedStations(bool finished)
    {
      var orderValues = this.tour.Stations.Select(s => this.stationStorage.GetStationOrder(s)).ToList();

      // A ValuesCount that differs from the number of tour stations, or any order value of -1,
      // means storage and tour disagree, so the stored order is cleared and saved.
      if (this.stationStorage.ValuesCount != orderValues.Count || orderValues.Any(o => o == -1))
      {
        this.stationStorage.Clear();
        this.stationStorage.Save();
      }

      // A rebuild creates new wrappers for every station. Because OrderBy is stable, stations with
      // equal order values keep the tour's own sequence.
      if (this.stations == null || this.stationStorage.Version != this.orderVersion)
      {
        this.stations =
          this.tour.Stations.OrderBy(s => this.stationStorage.GetStationOrder(s))
               .Select(s => new PresentationStation(s, this)).Cast<IPresentationStation>().ToList();
        this.orderVersion = this.stationStorage.Version;
      }

      // Returns the cached list itself when finished stations are requested or shown by the
      // configuration; otherwise returns a new list without the stations whose IsFinished is true.
      return finished || this.configuration.ShowFinishedStation ? this.stations : this.stations.Where(s => !s.IsFinished()).ToList();
    }
  }
}
