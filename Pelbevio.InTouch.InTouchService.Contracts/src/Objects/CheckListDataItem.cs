/*
 * Describes one checklist field: its default and validation values, its place in the list, the
 * driver it relates to, and, through CheckListDataId, the checklist it belongs to.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Entry for a single checklist field.
  /// </summary>
  internal sealed class CheckListDataItem : ICheckListDataItem
  {
    public int Id { get; set; }

    public long Number { get; set; }

    public string Matchcode { get; set; }

    public string DefaultValue { get; set; }

    public string ValidationValue { get; set; }

    public int Position { get; set; }

    public IDriver Driver { get; set; }

    public int CheckListDataId { get; set; }
  }
}
