/*
 * Keys of a crash report; each stored field becomes one Name=value line in the saved file.
 */
namespace Pelbevio.Mobile.Core.CrashHandler
{
	internal enum ReportField
	{
		StackTrace,
		ReportId,
		AppStartDate,
		PackageName,
		Build,
		PhoneModel,
		AndroidVersion,
		Brand,
		Product,
		UserCrashDate,
		AppVersionCode,
		AppVersionName,
		UserId
	}
}
