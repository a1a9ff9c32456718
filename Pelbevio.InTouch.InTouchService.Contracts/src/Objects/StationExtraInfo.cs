using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default implementation of <see cref="IStationExtraInfo" />.
  /// </summary>
  internal sealed class StationExtraInfo : IStationExtraInfo
  {
    /// <inheritdoc />
    public string TunnelCode { get; set; }

    /// <inheritdoc />
    public string DangerGoodsClass { get; set; }

    /// <inheritdoc />
    public IWaypoint[] Waypoints { get; set; }

    /// <inheritdoc />
    public string[] TourStopLines { get; set; }
  }
}
