/*
 * Pairs a header with its dynamic text lines for the IDetailXml contract.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.DataAccess.Objects
{
	public class DetailXmlObjects : IDetailXml
	{
		public string Header { get; set; }
		public IEnumerable<IDetailXmlDynText> Lines { get; set; }
	}
}
