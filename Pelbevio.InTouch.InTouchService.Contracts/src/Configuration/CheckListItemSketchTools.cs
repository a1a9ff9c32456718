/*
 * Flags for sketch tools, one bit each up to Lock (64); Pencil, ColorChoice and PaperLines are
 * aliases.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	[System.Flags]
	public enum CheckListItemSketchTools
	{
		None = 0,
		Pen = 1,
		Marker = 2,
		Eraser = 4,
		Color = 8,
		Stylus = 16,
		Paper = 32,
		Lock = 64,
		Pencil = Pen,
		ColorChoice = Color,
		PaperLines = Paper,
	}
}
