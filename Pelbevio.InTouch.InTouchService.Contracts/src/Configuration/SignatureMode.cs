/*
 * Disabled aliases None (0) and RequiredAndIgnorable aliases Mandatory (2).
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum SignatureMode
	{
		None,
		Optional,
		Mandatory,
		Disabled = None,
		RequiredAndIgnorable = Mandatory,
	}
}
