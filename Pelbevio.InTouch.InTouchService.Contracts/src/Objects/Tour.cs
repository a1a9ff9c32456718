using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default partial implementation of <see cref="ITour" />.
  /// </summary>
  internal sealed class Tour : ITour
  {
    private IEnumerable<IStation> stations;

    /// <inheritdoc />
    public int Id { get; set; }

    /// <inheritdoc />
    public long CarloTourNr
    {
      // CarloTourNr is a plain auto-property, with no logic beyond storage.
      get; set;
    }

    /// <inheritdoc />
    public int VehicleId { get; set; }

    /// <inheritdoc />
    public string Description { get; set; }

    /// <inheritdoc />
    public TourStatus Status { get; set; }

    /// <inheritdoc />
    public TourReceiptStatus StatusReceipt { get; set; }

    /// <inheritdoc />
    public string Trailer { get; set; }

    /// <inheritdoc />
    public bool Changed { get; set; }

    /// <inheritdoc />
    public IEnumerable<IStationStatus> StationStatuses { get; set; }

    /// <inheritdoc />
    public IVehicle Vehicle { get; set; }

    /// <inheritdoc />
    public IEnumerable<ITourStatus> TourStatuses { get; set; }

    /// <inheritdoc />
    public IEnumerable<ICheckListData> CheckListData { get; set; }

    /// <inheritdoc />
    public DateTime LastChangeTimestamp { get; set; }

    /// <inheritdoc />
    public int? Driver1Id { get; set; }

    /// <inheritdoc />
    public int? Driver2Id { get; set; }

    /// <inheritdoc />
    public int? Driver3Id { get; set; }

    /// <inheritdoc />
    public ITourExtraInfo ExtraInfo { get; set; }

    /// <inheritdoc />
    public IEnumerable<IStation> Stations => stations ?? (stations = new List<IStation>(0));

    /// <inheritdoc />
    public bool NeedsConfirmation { get; set; }

    /// <inheritdoc />
    public long CarloReferenceNumber { get; set; }

    /// <inheritdoc />
    public DateTime? PlannedFrom { get; set; }

    /// <inheritdoc />
    public DateTime? PlannedTo { get; set; }

    /// <inheritdoc />
    public DateTime? LocalPlannedTo { get; set; }

    /// <inheritdoc />
    public DateTime? LocalPlannedFrom { get; set; }

    /// <inheritdoc />
    public void UpdateParent(IVehicle vehicle)
    {
      // Stations are sorted by Cycle before children are linked, so Stations enumerates in cycle
      // order afterwards. OrderBy is stable, so equal cycles keep their received order.
      Vehicle = vehicle;
      // This reads through Stations, so an empty list is used if stations was never assigned, for
      // example when the server sends no stations.
      stations = Stations.OrderBy(s => s.Cycle).ToList();
      // Each station must be the concrete Station type, or the cast throws. The station then
      // relinks its own positions and loading units to itself.
      foreach (var station in Stations)
      {
        ((Station) station).UpdateParent(this);
      }
    }
  }
}
