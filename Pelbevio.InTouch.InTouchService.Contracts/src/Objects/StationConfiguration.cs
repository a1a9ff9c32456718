using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default implementation of <see cref="IStationConfiguration" />.
  /// </summary>
  public class StationConfiguration : IStationConfiguration
  {
    /// <inheritdoc />
    public long TypeNumber { get; private set; }

    /// <inheritdoc />
    public string TypeDescription { get; private set; }

    /// <inheritdoc />
    public ActionTrigger SignatureUnloadingAction { get; private set; }

    /// <inheritdoc />
    public ActionTrigger SignatureLoadingAction { get; private set; }

    /// <inheritdoc />
    public string SignatureImageRef { get; private set; }

    /// <inheritdoc />
    public bool SignatureSetManual { get; private set; }

    /// <inheritdoc />
    public string[] SignatureData { get; private set; }

    /// <inheritdoc />
    public long LoadingChecklistNumber { get; private set; }

    /// <inheritdoc />
    public ActionTrigger LoadingChecklistAction { get; private set; }

    /// <inheritdoc />
    public long UnloadingChecklistNumber { get; private set; }

    /// <inheritdoc />
    public ActionTrigger UnloadingChecklistAction { get; private set; }

    /// <inheritdoc />
    public bool StationChecklistManual { get; private set; }

    /// <inheritdoc />
    public long LoadingItemsChecklistNumber { get; private set; }

    /// <inheritdoc />
    public long UnloadingItemsChecklistNumber { get; private set; }
  }
}
