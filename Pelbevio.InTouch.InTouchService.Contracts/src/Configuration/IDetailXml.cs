namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	using System.Collections.Generic;
	using Newtonsoft.Json;

	/// <summary>
	/// Json serializable detail xml
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public interface IDetailXml
	{
		/// <summary>
		/// Gets or sets the header of custom detail xml.
		/// </summary>
		[JsonProperty]
		string Header { get; set; }

		/// <summary>
		/// Gets or sets the custom detail-xml lines.
		/// </summary>
		[JsonProperty]
		IEnumerable<IDetailXmlDynText> Lines { get; set; }
	}
}
