namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	using System;
	using System.Xml.Serialization;
	using Newtonsoft.Json;

	/// <summary>
	/// Json serializable checklist item
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public interface IChecklistItem
	{
		/// <summary>
		/// Gets the position
		/// </summary>
		[JsonProperty]
		int Position { get; }

		/// <summary>
		/// Gets the field type
		/// </summary>
		[JsonProperty]
		ChecklistFieldType FieldType { get; }

		/// <summary>
		/// Gets the designation
		/// </summary>
		[JsonProperty]
		string Designation { get; }

		/// <summary>
		/// Gets the value for enumeration if used as validation type
		/// </summary>
		[JsonProperty]
		string[] ValuesForEnumeration { get; }

		/// <summary>
		/// Gets a value indicating whether the item is mandatory or not.
		/// </summary>
		[JsonProperty]
		bool IsMandatory { get; }

		/// <summary>
		/// Gets the item number
		/// </summary>
		[JsonProperty]
		long Number { get; }

		/// <summary>
		/// Gets the matchcode
		/// </summary>
		[JsonProperty]
		string Matchcode { get; }

		/// <summary>
		/// Gets the carlo field property path
		/// </summary>
		[JsonProperty]
		string CarloFieldPropertyPath { get; }

		/// <summary>
		/// Gets the list of one or more values displayed to the driver. Items are ordered by position.
		/// The list is empty if checklist item is of FieldType.Integer, FieldType.DateTime, FieldType.Time, FieldType.Date or FieldType.String.
		/// The list has exactly one item if the checklist item is of FieldType.Boolean.
		/// The list can have multiple items if checklist item is of FieldType.Enumeration.
		/// Avoid using this in serialization representation. This is exceptional property and values are not handled by serializer only by going throw
		/// ValuesForEnumeration
		/// Valur formatting should be handled by client (since only client has information how to read individual labels).
		/// </summary>
		[XmlIgnore]
		string[] ValuesForDisplay { get; }

		/// <summary>
		/// Only the file GUID of the background image is serialized.
		/// </summary>
		[JsonProperty]
		string BackgroundImageFileGuid { get; set; }

		/// <summary>
		/// Not marked for Json, so it is left out of serialized checklist items under OptIn.
		/// </summary>
		string BackgroundImage { get; set; }

		/// <summary>
		/// The remaining members are settable, unlike the read-only members above.
		/// </summary>
		[JsonProperty]
		string ValidationField { get; set; }

		/// <summary>
		/// MinAmount and MaxAmount are plain ints with no check here that the minimum does not
		/// exceed the maximum.
		/// </summary>
		[JsonProperty]
		int MinAmount { get; set; }

		[JsonProperty]
		int MaxAmount { get; set; }

		[JsonProperty]
		CheckListItemAttachmentKinds AttachmentKinds { get; set; }

		[JsonProperty]
		CheckListItemResultFormats ResultFormats { get; set; }

		/// <summary>
		/// Holds a checklist number, the same long type as IChecklist.Number.
		/// </summary>
		[JsonProperty]
		long SubChecklist { get; set; }

		[JsonProperty]
		string Condition { get; set; }

		/// <summary>
		/// Guid and ParentItemId are kept as strings, not as System.Guid.
		/// </summary>
		[JsonProperty]
		string Guid { get; set; }

		[JsonProperty]
		string ParentItemId { get; set; }

		/// <summary>
		/// SketchTools, SketchInputTypes and SketchPaperTypes are flag sets and may hold several
		/// values at once.
		/// </summary>
		[JsonProperty]
		CheckListItemSketchTools SketchTools { get; set; }

		[JsonProperty]
		CheckListItemSketchInputTypes SketchInputTypes { get; set; }

		[JsonProperty]
		CheckListItemSketchPaperTypes SketchPaperTypes { get; set; }

		[JsonProperty]
		string StampColor { get; set; }

		[JsonProperty]
		string StampSign { get; set; }
	}
}
