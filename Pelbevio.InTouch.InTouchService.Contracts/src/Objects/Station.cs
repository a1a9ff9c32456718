using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default partial implementation of <see cref="IStation" />.
  /// </summary>
  public sealed class Station : IStation
  {
    /// <summary>
    /// These backing fields stay null until deserialization fills them or a getter creates an empty
    /// list. UpdateParent checks them for null to skip collections that were never set.
    /// </summary>
    private IList<IPosition> positions;
    private IEnumerable<ILoadingUnit> loadingUnits;
    /// <summary>
    /// Once computed, this is cached and not rebuilt. If Tour, AssociatedStationsIds, Group or Type
    /// change afterwards, the result is stale.
    /// </summary>
    private IEnumerable<IStation> associatedStations;

    /// <inheritdoc />
    public int Id { get; set; }

    /// <inheritdoc />
    public int TourId { get; set; }

    /// <inheritdoc />
    public long TaNr { get; set; }

    /// <inheritdoc />
    public IEnumerable<IPosition> Positions => positions ?? (positions = new List<IPosition>(0));

    /// <inheritdoc />
    public IEnumerable<ILoadingUnit> LoadingUnits => loadingUnits ?? (loadingUnits = new List<ILoadingUnit>(0));

    /// <inheritdoc />
    public IEnumerable<IStation> AssociatedStations => associatedStations ?? GenerateAssociatedStations();

    /// <summary>
    /// Gets or sets the associated stations ids.
    /// </summary>
    public long[] AssociatedStationsIds { get; set; }

    /// <summary>
    /// Gets all TransportOrders.
    /// </summary>
    public long[] TransportOrders { get; set; }

    /// <summary>
    /// Gets all TransportOrders plus the TaNr.
    /// </summary>
    public IEnumerable<long> TransportOrdersAll
    {
      get
      {
        // TaNr is always yielded first. Enumeration throws when it reaches the loop if
        // TransportOrders is null. For example, TaNr 5 with orders [7, 9] yields 5, 7, 9.
        yield return TaNr;
        foreach (var transportOrder in TransportOrders)
        {
          yield return transportOrder;
        }
      }
    }

    /// <inheritdoc />
    public ITour Tour { get; set; }

    /// <inheritdoc />
    public IEnumerable<IStationStatus> StationStatuses { get; set; }

    /// <inheritdoc />
    public IStationExtraInfo ExtraInfo { get; set; }

    /// <inheritdoc />
    public IReportValue[] DefaultReportValues { get; set; }

    /// <inheritdoc />
    public long? ConfigurationType { get; set; }

    /// <inheritdoc />
    public string ConfigurationName { get; set; }

    /// <inheritdoc />
    public bool? ProblemReported { get; set; }

    /// <inheritdoc />
    public IEnumerable<ICheckListData> CheckListData { get; set; }

    /// <inheritdoc />
    public bool? PreventScan { get; set; }

    /// <inheritdoc />
    public bool? PreventNewStatus { get; set; }

    /// <inheritdoc />
    public StationStatus Status { get; set; }

    /// <inheritdoc />
    public string Country { get; set; }

    /// <inheritdoc />
    public string Zip { get; set; }

    /// <inheritdoc />
    public string City { get; set; }

    /// <inheritdoc />
    public string Street { get; set; }

    /// <inheritdoc />
    public string ContactName { get; set; }

    /// <inheritdoc />
    public string ContactTelephone { get; set; }

    /// <inheritdoc />
    public string ContactMobile { get; set; }

    /// <inheritdoc />
    public string ContactCompany { get; set; }

    /// <inheritdoc />
    public short Cycle { get; set; }

    /// <inheritdoc />
    public DateTime? PlannedFrom { get; set; }

    /// <inheritdoc />
    public DateTime? PlannedTo { get; set; }

    /// <inheritdoc />
    public DateTime? LocalPlannedFrom { get; set; }

    /// <inheritdoc />
    public DateTime? LocalPlannedTo { get; set; }

    /// <inheritdoc />
    public StationType Type { get; set; }

    /// <inheritdoc />
    public short Group { get; set; }

    /// <inheritdoc />
    public IDetailXml Detail { get; set; }

    /// <inheritdoc />
    public IDetailXml SignatureData { get; set; }

    /// <inheritdoc />
    public bool Changed { get; set; }

    /// <summary>
    /// Gets or sets the latitude.
    /// </summary>
    /// <value>
    /// The latitude.
    /// </value>
    public decimal? Latitude { get; set; }

    /// <summary>
    /// Gets or sets the longitude.
    /// </summary>
    /// <value>
    /// The longitude.
    /// </value>
    public decimal? Longitude { get; set; }

    /// <inheritdoc />
    public long CarloStationId { get; set; }

    /// <inheritdoc />
    public string DescLine2 { get; set; }

    /// <inheritdoc />
    public string[] DescLines { get; set; }

    /// <inheritdoc />
    public int? Weight { get; set; }

    /// <inheritdoc />
    public string Wab1 { get; set; }

    /// <inheritdoc />
    public string Wab2 { get; set; }

    /// <inheritdoc />
    public string Caption { get; set; }

    /// <inheritdoc />
    public string DescLine1 { get; set; }

    /// <inheritdoc />
    public DateTime? CreationTimestamp { get; set; }

    /// <inheritdoc />
    public DateTime? LastChangeTimestamp { get; set; }

    /// <inheritdoc />
    public void UpdateParent(ITour tour)
    {
      Tour = tour;
      if (positions != null)
      {
        // must be converted to ensure that we add new items to the list and not to the read-only array.
        positions = positions.ToList();
        // The positions are iterated after the copy, so the loop and any later AddPosition work on
        // the same mutable list.
        foreach (var position in Positions)
        {
          ((Position) position).UpdateParent(this);
        }
      }

      if (loadingUnits != null)
      {
        // Loading units are only re-materialized as an array, not as a list, because the shown
        // code never adds to them.
        loadingUnits = loadingUnits.ToArray();
        foreach (var loadingUnit in LoadingUnits)
        {
          ((LoadingUnit) loadingUnit).UpdateParent(this);
        }
      }
    }

    /// <summary>
    /// Serializes the loading unit exchange.
    /// </summary>
    /// <returns>Serialized loading unites or null if there aren't any.</returns>
    public string SerializeLoadingUnitExchange()
    {
      // An empty collection gives null rather than "[]", so the receiver must treat null as "no
      // exchange".
      if (!LoadingUnits.Any())
      {
        return null;
      }

      // Null Given and Taken counts are sent as 0.
      var loadingUnitExchange = LoadingUnits
        .Select(lu => new LoadingUnitEx {LoadingUnitMatchcode = lu.MatchCode, Given = lu.Given.GetValueOrDefault(), Taken = lu.Taken.GetValueOrDefault()});

      return JsonConvert.SerializeObject(loadingUnitExchange);
    }

    /// <inheritdoc />
    public override string ToString()
    {
      return string.Format("Station id {0} Type: {1} TaNr {2} CarloId {3} Status {4} Configuration {5} {6}", Id, Type, TaNr, CarloStationId, Status, ConfigurationType, ConfigurationName);
    }

    // This method shouldn't be called anytime outside of the parent constructor.
    internal void AddPosition(Position orderItem)
    {
      // A deserialized list may be a fixed-size array, which would reject Add. It is copied into a
      // List first.
      if (positions.IsReadOnly)
      {
        // This reads the field directly, so it throws if positions was never initialized, either
        // by the Positions getter or by deserialization.
        positions = new List<IPosition>(positions);
      }

      positions.Add(orderItem);
    }

    // This method shouldn't be called anytime outside of the parent constructor.
    internal void RemovePosition(Position position)
    {
      positions.Remove(position);
    }

    private IEnumerable<IStation> GenerateAssociatedStations()
    {
      // This requires Tour to be set, which means UpdateParent must run first. Otherwise it
      // throws.
      var stations = Tour.Stations;
      if (AssociatedStationsIds != null && AssociatedStationsIds.Length > 0)
      {
        // Explicit ids take precedence. Each id must match a CarloStationId in the tour, or First
        // throws. The result is sorted by LocalPlannedFrom, with nulls first.
        associatedStations = AssociatedStationsIds
          .Select(associatedStationsId => Tour.Stations.First(st => st.CarloStationId == associatedStationsId))
          .OrderBy(s => s.LocalPlannedFrom).ToArray();
      }
      else if (Type == StationType.Loading || (short) Type == 0) // if Type is 0, it means that Station Type is unknown, so lets search for other type
      {
        // Without explicit ids, a loading station or one of unknown type pairs with the first
        // station in the same Group that has a different Type. At most one station is returned.
        var complementaryStation = stations.FirstOrDefault(s => s.Group == Group && s.Type != Type);
        associatedStations = complementaryStation != null
          ? new IStation[] {complementaryStation}
          : Array.Empty<IStation>();
      }
      else
      {
        // A station of any other known type, for example unloading, gets no implicit association.
        associatedStations = Array.Empty<IStation>();
      }

      return associatedStations;
    }
  }
}
