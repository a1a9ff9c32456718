/*
 * Flags for sketch paper rulings; Dense, Compact and Sparse are aliases of CollegeRuled,
 * FeintRuled and WideRuled.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	[System.Flags]
	public enum CheckListItemSketchPaperTypes
	{
		None = 0,
		Blank = 1,
		FeintRuled = 2,
		CollegeRuled = 4,
		WideRuled = 8,
		Dense = CollegeRuled,
		Compact = FeintRuled,
		Sparse = WideRuled,
	}
}
