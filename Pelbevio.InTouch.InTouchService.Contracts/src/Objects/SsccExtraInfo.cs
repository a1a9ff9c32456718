using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default implementation of <see cref="ISsccExtraInfo" />.
  /// </summary>
  internal sealed class SsccExtraInfo : ISsccExtraInfo
  {
    /// <inheritdoc />
    public string[] SsccLinesLoading { get; set; }

    /// <inheritdoc />
    public string[] SsccLinesUnloading { get; set; }
  }
}
