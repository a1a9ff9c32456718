/*
 * Holds one checklist with its optional links to a tour, station, position and SSCC, plus the
 * items that belong to it.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.Collections.Generic;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Object to handle checklist data.
  /// </summary>
  internal sealed class CheckListData : ICheckListData
  {
    private IEnumerable<ICheckListDataItem> checkListDataItems;

    public int Id { get; set; }

    public long Number { get; set; }

    public string Matchcode { get; set; }

    public int? TourId { get; set; }

    public int? StationId { get; set; }

    public int? PositionId { get; set; }

    public int? SsccId { get; set; }

    public IEnumerable<ICheckListDataItem> CheckListDataItems
    {
      get
      {
        // The list is created empty on first read and kept in the field, so this getter never
        // returns null and every later read returns that same instance.
        return checkListDataItems ?? (checkListDataItems = new List<ICheckListDataItem>());
      }
    }
  }
}
