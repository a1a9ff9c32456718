namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Contains property type how to read value (eg. typeOf(property))
	/// </summary>
	public enum ChecklistFieldType
	{
		/// <summary>
		/// Undefined value.
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// Integration value.
		/// </summary>
		Integer = 1,

		/// <summary>
		/// String value.
		/// </summary>
		String = 2,

		/// <summary>
		/// Boolean value.
		/// </summary>
		Boolean = 3,

		/// <summary>
		/// Date type.
		/// </summary>
		Date = 4,

		/// <summary>
		/// Time type.
		/// </summary>
		Time = 5,

		/// <summary>
		/// DateTime type.
		/// </summary>
		DateTime = 6,

		/// <summary>
		/// Float value.
		/// </summary>
		Float = 7,

		/// <summary>
		/// Enumeration. CarloFieldPropertyPath is validation type - has to be splitted by ";"
		/// </summary>
		Enumeration = 8,

		/// <summary>
		/// Image.
		/// </summary>
		Image = 9,

		/// <summary>
		/// Signature.
		/// </summary>
		Signature = 10,

		/// <summary>
		/// Text type, which takes up an entire line.
		/// </summary>
		SegmentWholeWidth = 11,

		/// <summary>
		/// Allows set multi line text paragraph - open segment. It can be only on the left side.
		/// </summary>
		SegmentLeftColumn = 12,

		/// <summary>
		/// Allows set  multi line text paragraph - open segment. It can be only on the right side.
		/// </summary>
		SegmentRightColumn = 13,

		/// <summary>
		/// Allow add  informatqive text - read only label. It can be only on the left side.
		/// </summary>
		HintText = 14,

		/// <summary>
		/// Enumeration with radio buttons.
		/// </summary>
		RadioButtonEnumeration = 15,

		/// <summary>
		/// Sketching object.
		/// </summary>
		Sketch = 16,

		/// <summary>
		/// Ability to add contact to the format - id is stored in Matchcode, but the name is used in the title.
		/// </summary>
		Contact = 17,

		/// <summary>
		/// Tab page.
		/// </summary>
		TabPage = 18,

		/// <summary>
		/// Tab group.
		/// </summary>
		TabGroup = 19,

		/// <summary>
		/// Subchecklist
		/// </summary>
		SubChecklist = 20,

		/// <summary>
		/// Item group.
		/// </summary>
		ItemGroup = 21,

		/// <summary>
		/// Stamp.
		/// </summary>
		Stamp = 22,
		Percentage = 23,
		Number = Integer,
		AMOUNT = Integer,
		Decimal = Float,
		NUMBER = Float,
		TextArea = String,
		SingleSelection = RadioButtonEnumeration,
		// Enumeration items are shown as a drop-down list (ChecklistView) by the selection view model.
		MultiSelection = Enumeration,
		List = Enumeration,
		Other = Image,
		Photo = Image,
		SegmentStart = SegmentLeftColumn,
		SegmentEnd = SegmentRightColumn,
		Segment = SegmentWholeWidth,
		Hint = HintText,
		EntityForm = Contact,
		Group = ItemGroup,
		EntityTable = SubChecklist,
		Tabgroup = TabGroup,
		Tab = TabPage,
		// The M4A app's names (009 ChecklistStorage).
		Bool = Boolean,
		Checkbox = Boolean,
		DateAndTime = DateTime,
		Label = HintText,
		File = 24,
		// The M4A checklist views' names.
		Character = String,
		Real = Float,
		DateUtc = Date,
		TimeUtc = Time,
		MemoText = 25,
	}
}
