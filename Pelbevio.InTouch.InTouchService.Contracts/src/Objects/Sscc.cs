using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default partial implementation of <see cref="ISscc" />.
  /// </summary>
  public sealed class Sscc : ISscc
  {
    /// <inheritdoc />
    public int Id { get; set; }

    /// <inheritdoc />
    public IPosition Position { get; set; }

    /// <inheritdoc />
    public string Code { get; set; }

    /// <inheritdoc />
    public int? Status { get; set; }

    /// <inheritdoc />
    public int Order { get; set; }

    /// <inheritdoc />
    public bool? EditAllowed { get; set; }

    /// <inheritdoc />
    public string Master { get; set; }

    /// <inheritdoc />
    public ISsccExtraInfo ExtraInfo { get; set; }

    /// <inheritdoc />
    public IEnumerable<ICheckListData> CheckListData { get; set; }

    /// <inheritdoc />
    public void UpdateParent(Position position)
    {
      // This sets only the back-reference. The sscc is not added to the position's collection, so
      // the caller keeps the two sides in step.
      Position = position;
    }

    /// <inheritdoc />
    public void Remove()
    {
      ((Position) Position).RemoveSscc(this);
    }
  }

  /// <summary>
  /// Provider access extension methods.
  /// </summary>
  public static class SsccEx
  {
    /// <summary>
    /// Get checklist number from the SSCC configuration with same status number
    /// </summary>
    /// <param name="sscc">sscc from where to get status</param>
    /// <param name="ssccStatusNumber">status config number</param>
    /// <returns>checklist Number</returns>
    public static long GetChecklistNumber(this ISscc sscc, int ssccStatusNumber)
    {
      // A null sscc yields 0, the same value as "no matching configuration", so callers cannot
      // tell the two cases apart.
      if (sscc == null)
      {
        return 0;
      }

      // Every link up to the vehicle is null-conditional. A detached sscc, with no position,
      // station, tour or vehicle, therefore returns 0 instead of throwing.
      var configuration = sscc.Position?.Station?.Tour?.Vehicle?.Configuration;
      // Only Loading stations use the loading list. Every other station type, including an unknown
      // type or a station that is missing, falls through to the unloading list.
      var configurations = sscc.Position?.Station?.Type == StationType.Loading
        ? configuration?.SsccLoadingConfiguration
        : configuration?.SsccUnloadingConfiguration;

      // The first configuration whose status number matches wins, so any duplicates after it are
      // ignored. A match with a null ChecklistNumber also gives 0.
      return configurations?.FirstOrDefault(s => s.SsccStatusNumber == ssccStatusNumber)?.ChecklistNumber ?? 0;
    }
  }
}
