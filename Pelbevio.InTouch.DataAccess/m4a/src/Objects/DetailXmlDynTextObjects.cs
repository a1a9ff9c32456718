/*
 * Carries one line of dynamic detail text: name, value, block break, text type and line group, all
 * as settable properties.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.DataAccess.Objects
{
	public class DetailXmlDynTextObjects : IDetailXmlDynText
	{
		public string Name { get; set; }
		public string Value { get; set; }
		public bool NewBlock { get; set; }
		public TextType TextType { get; set; }
		public LineGroup LineGroup { get; set; }
	}
}
