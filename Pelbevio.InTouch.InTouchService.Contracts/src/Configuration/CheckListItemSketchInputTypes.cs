/*
 * Flags for sketch input; Finger is an alias that shares Touch's bit 1.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	[System.Flags]
	public enum CheckListItemSketchInputTypes
	{
		None = 0,
		Touch = 1,
		Stylus = 2,
		Finger = Touch,
	}
}
