/*
 * Seven distinct values from 0 to 6; ScanBarcode aliases Scan (1) and Ssccs aliases Error (2).
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum SsccConfigurationType
	{
		Standard,
		Scan,
		Error,
		Overs,
		Create,
		Checklist,
		LoadingManualUnloadingCheck,
		ScanBarcode = Scan,
		Ssccs = Error,
	}
}
