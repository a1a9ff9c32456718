/*
 * Pairs a header with a sequence of dynamic text lines that together make up the extra detail for
 * a tour, station or position.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using System.Collections.Generic;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Additional information of a Tour/Station/Position.
  /// </summary>
  internal sealed class DetailXml : IDetailXml
  {
    public string Header { get; set; }
    public IEnumerable<IDetailXmlDynText> Lines { get; set; }
  }
}
