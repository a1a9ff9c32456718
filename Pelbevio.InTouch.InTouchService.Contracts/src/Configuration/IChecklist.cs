namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	using Newtonsoft.Json;

	/// <summary>
	/// Json serializable Checklist information.
	/// </summary>
	[JsonObject(memberSerialization: MemberSerialization.OptIn)]
	public interface IChecklist
	{
		/// <summary>
		/// Gets the checklist number.
		/// </summary>
		[JsonProperty]
		long Number { get; }

		/// <summary>
		/// Gets the checklist matchcode.
		/// </summary>
		[JsonProperty]
		string Matchcode { get; }

		/// <summary>
		/// Gets the checklist designation.
		/// </summary>
		[JsonProperty]
		string Designation { get; }

		/// <summary>
		/// Gets a value indicating whether this is mandatory
		/// This means that this checklist need to be filled before status can be send.
		/// </summary>
		[JsonProperty]
		bool IsMandatory { get; }

		/// <summary>
		/// Gets a value indicating whether checklist is processed in XML file format.
		/// </summary>
		[JsonProperty]
		bool XmlFile { get; }

		/// <summary>
		/// Gets the checklist items.
		/// </summary>
		[JsonProperty]
		IChecklistItem[] Items { get; }

		/// <summary>
		/// Gets the type of the IntouchChecklist.
		/// </summary>
		[JsonProperty]
		IntouchChecklistFormatType IntouchChecklistFormat { get; }
	}
}
