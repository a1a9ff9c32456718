using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default partial implementation of <see cref="ISccConfiguration" />.
  /// </summary>
  public sealed class SccConfiguration : ISccConfiguration
  {
    /// <inheritdoc />
    public string DescriptionOnDevice { get; set; }

    /// <inheritdoc />
    public SsccConfigurationType ScanType { get; set; }

    /// <inheritdoc />
    public int SsccStatusNumber { get; set; }

    /// <inheritdoc />
    public int TransportStatusNumber { get; set; }

    /// <inheritdoc />
    public long? ChecklistNumber { get; set; }
  }
}
