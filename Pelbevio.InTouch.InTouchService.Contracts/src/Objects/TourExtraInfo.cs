using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default implementation of <see cref="ITourExtraInfo" />.
  /// </summary>
  internal sealed class TourExtraInfo : ITourExtraInfo
  {
    /// <inheritdoc />
    public double? AxleWeight { get; set; }

    /// <inheritdoc />
    public double? Length { get; set; }

    /// <inheritdoc />
    public double? OverallWeight { get; set; }

    /// <inheritdoc />
    public double? Height { get; set; }

    /// <inheritdoc />
    public double? Width { get; set; }

    /// <inheritdoc />
    public string TourCaption { get; set; }

    /// <inheritdoc />
    public string[] TourLines { get; set; }
  }
}
