namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	using Newtonsoft.Json;

	/// <summary>
	/// Json serializable detail xml line
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public interface IDetailXmlDynText
	{
		/// <summary>
		/// Gets or sets the name of detail-xml line.
		/// </summary>
		[JsonProperty]
		string Name { get; set; }

		/// <summary>
		/// Gets or sets the value of detail-xml line.
		/// </summary>
		[JsonProperty]
		string Value { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the line contain value for new data block.
		/// </summary>
		[JsonProperty]
		bool NewBlock { get; set; }

		/// <summary>
		/// Gets the value indicating type of text.
		/// </summary>
		[JsonProperty]
		TextType TextType { get; set; }

		/// <summary>
		/// Gets or sets the value indicating a line group, which is used for grouping lines of special format documents.
		/// </summary>
		[JsonProperty]
		LineGroup LineGroup { get; set; }
	}
}
