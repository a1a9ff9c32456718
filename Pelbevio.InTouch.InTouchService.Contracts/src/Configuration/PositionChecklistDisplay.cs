/*
 * BelowThePosition is 0, the default; OpenedInDialog aliases SeparateDialog (1).
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum PositionChecklistDisplay
	{
		BelowThePosition,
		SeparateDialog,
		OpenedInDialog = SeparateDialog,
	}
}
