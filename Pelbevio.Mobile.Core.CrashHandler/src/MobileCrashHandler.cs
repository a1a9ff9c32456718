/*
 * Installs itself as the Java default and main-thread uncaught exception handler, subscribes to
 * the .NET and Android runtime unhandled-exception events, and starts a LogCollector. On each of
 * these paths the crash is reported. Reporting clears any pending JNI exception, builds report
 * data from build and package details, and stops the collector. It then writes the report as
 * key=value lines into the archive folder and opens a share chooser with the report and every
 * archive of this run. The Java path then hands the crash to the previously installed handler and
 * kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Thread = Java.Lang.Thread;

namespace Pelbevio.Mobile.Core.CrashHandler
{
	using Contracts;
	using Contracts.Logger;

	public class MobileCrashHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
	{
		private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly DateTime appStartTime = DateTime.Now;
		/// <summary>
		/// Handlers replaced by the constructor, kept so a crash can be passed on to them once.
		/// </summary>
		private Thread.IUncaughtExceptionHandler oldHandler;
		private Thread.IUncaughtExceptionHandler oldMainHandler;
		private readonly Thread mainThread;
		private readonly LogCollector logCollector;
		/// <summary>
		/// Set after UnhandledExceptionRaiser reports, so UnhandledException skips the same crash.
		/// </summary>
		private bool raiser;

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public MobileCrashHandler()
		{
			oldHandler = Thread.DefaultUncaughtExceptionHandler;
			Thread.DefaultUncaughtExceptionHandler = this;
			AndroidEnvironment.UnhandledExceptionRaiser += UnhandledExceptionRaiser;
			AppDomain.CurrentDomain.UnhandledException += UnhandledException;
			// The constructing thread is treated as the main thread; its own handler is saved and
			// replaced separately from the default one.
			mainThread = Thread.CurrentThread();
			oldMainHandler = mainThread.UncaughtExceptionHandler;
			Thread.CurrentThread().UncaughtExceptionHandler = this;
			// Log capture starts here, so the archives cover the app from construction onwards.
			logCollector = new LogCollector();
			log.Debug("Created");
		}

		public ILogProvider LogProvider
		{
			get { return logCollector; }
		}

		#region IUncaughtExceptionHandler

		/// <summary>
		/// Reports first. It then forwards to the main thread's previous handler when the main
		/// thread crashed, or else to the previous default handler. Both fields are cleared before
		/// forwarding, so a handler that calls back in here does not forward again. The process is
		/// killed one second after the forward returns.
		/// </summary>
		public void UncaughtException(Thread thread, Java.Lang.Throwable throwable)
		{
			JNICheck();

			try
			{
				log.Error(string.Format("UncaughtException throwable={0} mainthread={1}", throwable, thread == mainThread));
				ReportError(thread, throwable);

				if(thread == mainThread && oldMainHandler != null)
				{
					var h = oldMainHandler;
					oldMainHandler = null;
					oldHandler = null;
					h.UncaughtException(thread, throwable);
				}
				else if(oldHandler != null)
				{
					var h = oldHandler;
					oldMainHandler = null;
					oldHandler = null;
					h.UncaughtException(thread, throwable);
				}

				System.Threading.Thread.Sleep(1000);
				Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
			}
			catch(Exception ex)
			{
				log.Error("Exception ex" + ex.FlattenException());
			}
		}

		/// <summary>
		/// Removes the AppDomain subscription and puts back the default handler saved by the
		/// constructor before disposing the Java peer.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
		protected override void Dispose(bool disposing)
		{
			log.Error("UncaughtException Dispose");
			AppDomain.CurrentDomain.UnhandledException -= UnhandledException;
			Thread.DefaultUncaughtExceptionHandler = oldHandler;
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Runs for exceptions the Android runtime raises; it reports them and sets raiser.
		/// Exceptions inside are logged and swallowed, so reporting does not throw back into the
		/// runtime.
		/// </summary>
		private void UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
		{
			JNICheck();

			try
			{
				System.Console.WriteLine("UnhandledExceptionRaiser .NET sender={1} e={0}", e.Exception, sender);
				log.Error("UnhandledExceptionRaiser .NET e=" + e.Exception);
				ReportError(Thread.CurrentThread(), e.Exception);
				raiser = true;
			}
			catch(Exception ex)
			{
				System.Console.WriteLine("Exception ex" + ex.FlattenException());
				log.Error("Exception ex" + ex.FlattenException());
			}
		}

		/// <summary>
		/// Describes and clears any pending JNI exception first, since further Java calls, such as
		/// starting the share activity, must not run while one is pending.
		/// </summary>
		private void JNICheck()
		{
			try
			{
				if(!(JNIEnv.ExceptionOccurred().Equals(IntPtr.Zero)))
				{
					JNIEnv.ExceptionDescribe();
					JNIEnv.ExceptionClear();
				}
			}
			catch(Exception ex)
			{
				System.Console.WriteLine("Exception ex" + ex.FlattenException());
				log.Error("Exception ex" + ex.FlattenException());
			}
		}

		private void UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if(raiser)
			{
				return;
			}

			JNICheck();

			try
			{
				System.Console.WriteLine("UnhandledException .NET e=" + e.ExceptionObject + " term=" + e.IsTerminating);
				log.Error("UnhandledException .NET e=" + e.ExceptionObject + " term=" + e.IsTerminating);
				ReportError(Thread.CurrentThread(), e.ExceptionObject);
			}
			catch(Exception ex)
			{
				System.Console.WriteLine("Exception ex" + ex.FlattenException());
				log.Error("Exception ex" + ex.FlattenException());
			}
		}

		/// <summary>
		/// No chooser is opened when the report could not be saved, that is, when external storage
		/// is not mounted.
		/// </summary>
		private void ReportError(Thread thread, object throwable)
		{
			var crashReportData = CreateCrashReport(throwable, thread);
			string reportFileName = SaveCrashReportFile(crashReportData);

			if(reportFileName != null)
			{
				SendReport(reportFileName);
			}
		}

		private void SendReport(string reportFileName)
		{
			string appName = Application.Context.PackageName;
			// SEND_MULTIPLE with the multipart/mixed type lets the chooser offer apps that accept
			// several attachments; the recipient and subject are fixed.
			Intent intent = new Intent("android.intent.action.SEND_MULTIPLE");
			intent.AddFlags(ActivityFlags.NewTask);
			intent.SetType("multipart/mixed");
// ReSharper disable StringLiteralTypo
			intent.PutExtra("android.intent.extra.EMAIL", new[]
			{
				"crash.report@vendor.example"
			});
// ReSharper restore StringLiteralTypo
			intent.PutExtra("android.intent.extra.SUBJECT", Application.Context.PackageName + " Crash report");

			IList<string> textList = new List<string>();
			textList.Add("Please add some description.");
			intent.PutStringArrayListExtra("android.intent.extra.TEXT", textList);

			// The report comes first, then each archive from LogList, including the one that Stop
			// has just closed.
			IList<IParcelable> uriList = new List<IParcelable>(3)
			{
				Android.Net.Uri.FromFile(new Java.IO.File(reportFileName))
			};

			foreach(var log in logCollector.LogList)
			{
				uriList.Add(Android.Net.Uri.FromFile(new Java.IO.File(log)));
			}

			// ReSharper disable StringLiteralTypo
			intent.PutParcelableArrayListExtra("android.intent.extra.STREAM", uriList);

			// ReSharper restore StringLiteralTypo
			Intent chooserIntent = Intent.CreateChooser(intent, appName + " crashed. Please send crash report file");
			// NewTask is needed to start an activity from the application context rather than from
			// an activity.
			chooserIntent.AddFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
			Application.Context.StartActivity(chooserIntent);
		}

		/// <summary>
		/// Fills fields one at a time. An exception stops filling at that point, and the partly
		/// filled data is still returned and saved. Dates use the yyyy_MM_dd_HH_mm format, matching
		/// the log file names.
		/// </summary>
		private CrashReportData CreateCrashReport(object th, Thread brokenThread)
		{
			var reportData = new CrashReportData();

			try
			{
				reportData.Add(ReportField.StackTrace, th.ToString());
				reportData.Add(ReportField.AppStartDate, appStartTime.ToString("yyyy_MM_dd_HH_mm"));
				reportData.Add(ReportField.ReportId, Guid.NewGuid().ToString());
				reportData.Add(ReportField.PackageName, Application.Context.PackageName);
				reportData.Add(ReportField.PhoneModel, Build.Model);
				reportData.Add(ReportField.AndroidVersion, Build.VERSION.Release);
				reportData.Add(ReportField.Brand, Build.Brand);
				reportData.Add(ReportField.Product, Build.Product);
				reportData.Add(ReportField.UserId, logCollector.UserId);

				PackageManagerWrapper pm = new PackageManagerWrapper(Application.Context);

				DateTime userCrashDate = DateTime.Now;
				reportData.Add(ReportField.UserCrashDate, userCrashDate.ToString("yyyy_MM_dd_HH_mm"));

				var packageInfo = pm.GetPackageInfo();

				// Without package info, only a placeholder version name is stored and the version
				// code is left out.
				if(packageInfo != null)
				{
					reportData.Add(ReportField.AppVersionCode, packageInfo.VersionCode.ToString());
					reportData.Add(ReportField.AppVersionName, packageInfo.VersionName ?? "not set");
				}
				else
				{
					reportData.Add(ReportField.AppVersionName, "Package info unavailable");
				}
			}
			catch(Exception ex)
			{
				log.Error("Error while retrieving crash data" + ex);
			}

			return reportData;
		}

		/// <summary>
		/// Stops log capture before writing, so the archives attached afterwards are closed.
		/// Returns null when external storage is not mounted. Otherwise it writes
		/// archive/CrashReport_&lt;crash date&gt;_&lt;report id&gt;.txt, which GetLogList later
		/// lists.
		/// </summary>
		private string SaveCrashReportFile(CrashReportData crashReportData)
		{
			log.Debug("!! FINISH FINISH !!");
			logCollector.Stop();

			string path;

			if(global::Android.OS.Environment.ExternalStorageState == global::Android.OS.Environment.MediaMounted)
			{
				path = Application.Context.ExternalCacheDir != null? Application.Context.ExternalCacheDir.AbsolutePath : Application.Context.CacheDir.AbsolutePath;
			}
			else
			{
				return null;
			}

// ReSharper disable StringLiteralTypo
			path = path + "/archive/CrashReport_" + crashReportData[ReportField.UserCrashDate] + "_" + crashReportData[ReportField.ReportId] + ".txt";

// ReSharper restore StringLiteralTypo
			using(FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				StringBuilder line = new StringBuilder(200);
				StreamWriter file = new StreamWriter(fileStream);

				// Writes one Key=Value line per field, in dictionary enumeration order; the
				// builder is cleared after each line.
				foreach(var item in crashReportData)
				{
					line.Append(item.Key);
					line.Append('=');
					line.Append(item.Value);
					file.WriteLine(line);
					line.Clear();
				}

				file.Flush();
				file.Close();
			}

			return path;
		}

		/// <summary>
		/// Report fields keyed by ReportField; Add throws on a repeated key, so each field is added
		/// once.
		/// </summary>
		private class CrashReportData: Dictionary<ReportField, string>
		{
		}
	}
}
