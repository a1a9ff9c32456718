using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Object to serialize and de-serialize detail dynamic Text to and from xml.
  /// </summary>
  internal sealed class DetailXmlDynText : IDetailXmlDynText
  {
    /// <summary>
    /// The name of the entry.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The value of the entry.
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Indicates that a new row is added.
    /// </summary>
    public bool NewBlock { get; set; }

    /// <summary>
    /// The type of the text.
    /// </summary>
    public TextType TextType { get; set; }

    /// <summary>
    /// The line group of the text.
    /// </summary>
    public LineGroup LineGroup { get; set; }
  }
}
