namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	using Configuration;
	using Newtonsoft.Json;

	/// <summary>
	/// Json serializable checklist items information
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class CarloFieldValue
	{
		/// <summary>
		/// Gets or sets the item number / if new object does not exist - value = 0 -> create
		/// </summary>
		[JsonProperty]
		public long Number { get; set; }

		/// <summary>
		/// Gets or sets the item matchcode
		/// </summary>
		[JsonProperty]
		public string Matchcode { get; set; }

		/// <summary>
		/// Gets or sets CarloFieldPropertyPath
		/// </summary>
		[JsonProperty]
		public string CarloFieldPropertyPath { get; set; }

		/// <summary>
		/// Gets or sets value of field
		/// </summary>
		[JsonProperty]
		public string Value { get; set; }

		/// <summary>
		/// Gets or sets the field type
		/// </summary>
		[JsonProperty]
		public ChecklistFieldType FieldType { get; set; }
	}
}
