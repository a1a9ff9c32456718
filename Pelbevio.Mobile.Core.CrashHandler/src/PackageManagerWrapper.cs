/*
 * Queries the package manager about the context's own package, returning false or null instead of
 * throwing when the manager is missing or the call fails. CreateCrashReport uses GetPackageInfo
 * for the version code and name; flags 0 requests no extra details.
 */
using Android.Content;
using Android.Content.PM;

namespace Pelbevio.Mobile.Core.CrashHandler
{
	internal class PackageManagerWrapper
	{
	    private readonly Context context;

	    public PackageManagerWrapper(Context context)
		{
			this.context = context;
		}

	    public bool HasPermission(string permission)
		{
			PackageManager packageManager = context.PackageManager;

			if(packageManager == null)
			{
				return false;
			}

			try
			{
				return packageManager.CheckPermission(permission, context.PackageName) == Permission.Granted;
			}
			catch
			{
				return false;
			}
		}

	    public PackageInfo GetPackageInfo()
		{
			PackageManager packageManager = context.PackageManager;

			if(packageManager == null)
			{
				return null;
			}

			try
			{
				return packageManager.GetPackageInfo(context.PackageName, 0);
			}
			catch
			{
				return null;
			}
		}
	}
}
