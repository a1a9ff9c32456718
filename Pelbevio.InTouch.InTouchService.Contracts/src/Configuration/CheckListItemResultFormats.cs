namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Defines set of possible checklist item result format.
	/// </summary>
	[System.Flags]
	public enum CheckListItemResultFormats
	{
		/// <summary>Uses internal native resulting format (XML).</summary>
		None = 0,

		/// <summary>
		/// Pdf and Jpeg are bits that can be combined; None means the native XML format.
		/// </summary>
		Pdf = 1,

		/// <summary>Allowed just for pictures, silently ignoring Pdf flag.</summary>
		Jpeg = 2,
	}
}
