/*
 * Captures the device's main logcat buffer on a background thread and rotates it into gzip
 * archives under the cache directory's archive folder, with a plain copy kept beside each archive.
 * The constructor starts Main. Main first compresses leftover plain logs through CheckOldFiles. It
 * then loops, writing each chunk it reads to both files until a size, time, halt or stop condition
 * closes the pair, and raises NewFileAvailable with the archive path. Stop and Halt end the loop
 * from other threads through the shared finished flag and the waiter monitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Environment = Android.OS.Environment;
using SearchOption = System.IO.SearchOption;
using Thread = Java.Lang.Thread;

namespace Pelbevio.Mobile.Core.CrashHandler
{
	using Contracts;
	using Contracts.Logger;

	internal class LogCollector: ILogProvider
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private const string Archive = "archive";
		/// <summary>
		/// Limits how long one archive is captured: Main closes a file pair once four hours have
		/// passed since that pair started.
		/// </summary>
		private readonly TimeSpan logPeriod = new TimeSpan(4, 0, 0);
		/// <summary>
		/// Path of the archive Main is writing now. GetLogList leaves it out, and the naming loop
		/// never picks it again.
		/// </summary>
		private string currentArchiveName = string.Empty;
		private readonly string logPath;
		/// <summary>
		/// Every archive name started in this process, in order. Nothing removes entries, so
		/// SendReport attaches all of them.
		/// </summary>
		private readonly IList<string> logList = new List<string>(3);
		/// <summary>
		/// Monitor that paces the read loop. Stop pulses it so a waiting Main resumes before its
		/// timeout.
		/// </summary>
		private readonly object waiter;
		private Java.Lang.Process logcatProcess;
		/// <summary>
		/// Stays MaxValue until Halt runs; once this moment has passed, Main sets finished.
		/// </summary>
		private DateTime haltTime = DateTime.MaxValue;
		/// <summary>
		/// Set by Stop or by the halt deadline; it ends both the inner and outer loops of Main
		/// after the current read.
		/// </summary>
		private bool finished;
		/// <summary>
		/// Set only when CheckOldFiles completes without an exception; until then GetLogList yields
		/// nothing.
		/// </summary>
		private bool oldFileScanFinshed = false;
		/// <summary>
		/// Recomputed for each file as 90% of LogManager.MaxFileSize; for example, a MaxFileSize of
		/// 1,000,000 gives 900,000 bytes.
		/// </summary>
		private int logArchviveMaxSize;

		internal LogCollector()
		{
			// Prefers the external cache directory and falls back to the internal cache when there
			// is none; SaveCrashReportFile chooses the same root.
			logPath = Application.Context.ExternalCacheDir != null? Application.Context.ExternalCacheDir.AbsolutePath : Application.Context.CacheDir.AbsolutePath;
			waiter = new object();
			// Capture begins at once on its own Java thread; the constructor does not wait for
			// logcat to start.
			new Thread(Main).Start();
		}

		public event EventHandler<NewFileEventArgs> NewFileAvailable;

		/// <summary>
		/// Raises NewFileAvailable for a finished archive path. The delegate is copied to a local
		/// first, so an unsubscribe on another thread cannot null it between the check and the use.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings")]
		protected virtual void OnNewFileAvaiable(string file)
		{
			var handler = NewFileAvailable;

			if(handler != null)
			{
				var invocationList = handler.GetInvocationList();

				// More than one subscriber is logged as an error, but each one still receives the
				// event.
				if(invocationList.Length > 1)
				{
					log.ErrorFormat("OnNewFileAvaiable {0}", invocationList.Length);
				}

				// Each handler is started asynchronously, so a slow or failing subscriber never
				// blocks the capture loop (on the pool: .NET has no delegate BeginInvoke).
				foreach(EventHandler<NewFileEventArgs> d in invocationList)
				{
					d.PostEvent(this, new NewFileEventArgs(file));
				}
			}
		}

		public IEnumerable<string> LogList
		{
			get { return logList; }
		}

		public string UserId { get; set; }
		public string Contact { get; set; }
		public string Descritpiton { get; set; }

		/// <summary>
		/// An iterator, so nothing runs until the caller enumerates it. It first deletes archives,
		/// crash reports and plain logs last written at least days ago. It then yields archives
		/// written less than days ago and more than ten minutes ago, skipping the current one, and
		/// finally every remaining crash report. With days 3, an archive written two days ago is
		/// yielded, one written five minutes ago is skipped, and one written four days ago is
		/// deleted.
		/// </summary>
		public IEnumerable<string> GetLogList(int days)
		{
			if(oldFileScanFinshed)
			{
				foreach(var info in Directory.EnumerateFiles(Path.Combine(logPath, Archive), "*.log.gz", SearchOption.TopDirectoryOnly).Select(file => new FileInfo(file)).Where(info => (DateTime.Now - info.LastWriteTime).TotalDays >= days))
				{

					log.DebugFormat("GetLogList Delete old file {0} {1} ", info.FullName, info.LastWriteTime);
					info.Delete();
				}

				foreach(var info in Directory.EnumerateFiles(Path.Combine(logPath, Archive), "CrashReport_*.txt", SearchOption.TopDirectoryOnly).Select(file => new FileInfo(file)).Where(info => (DateTime.Now - info.LastWriteTime).TotalDays >= days))
				{

					log.DebugFormat("GetLogList Delete old file {0} {1} ", info.FullName, info.LastWriteTime);
					info.Delete();
				}

				foreach(var info in Directory.EnumerateFiles(logPath, "*.log", SearchOption.TopDirectoryOnly).Select(file => new FileInfo(file)).Where(info => (DateTime.Now - info.LastWriteTime).TotalDays >= days))
				{

					log.DebugFormat("GetLogList Delete old file {0} {1} ", info.FullName, info.LastWriteTime);
					info.Delete();
				}

				// Snapshot of the field, since Main may switch to a new archive while this
				// enumerates.
				string archName = currentArchiveName;

				log.DebugFormat("GetLogList {0} {1}", days, archName);

				foreach(FileInfo info in Directory.EnumerateFiles(Path.Combine(logPath, Archive), "*.log.gz", SearchOption.TopDirectoryOnly).Select(file => new FileInfo(file)))
				{
					  TimeSpan p = DateTime.Now - info.LastWriteTime;

					if(p.TotalDays < days && p.TotalMinutes > 10 && !info.FullName.Equals(archName))
					{
						yield return info.FullName;
					}
				}

				foreach(FileInfo info in Directory.EnumerateFiles(Path.Combine(logPath, Archive), "CrashReport_*.txt", SearchOption.TopDirectoryOnly).Select(file => new FileInfo(file)))
				{
					yield return info.FullName;
				}
			}
		}

		/// <summary>
		/// Schedules capture to end two minutes from now. Nothing is pulsed, so Main notices only
		/// after its next read returns.
		/// </summary>
		public void Halt()
		{
			haltTime = DateTime.Now.AddMinutes(2);
		}

		/// <summary>
		/// The first pulse wakes a waiting Main so it reads and writes once more. After a second
		/// the flag is set, and the second pulse lets the loop see it and close its files. The
		/// sleeps give the capture thread time to finish before the caller writes a crash report.
		/// </summary>
		public void Stop()
		{
			lock(waiter)
			{
				Monitor.Pulse(waiter);
			}

			Thread.Sleep(1000);

			finished = true;

			lock(waiter)
			{
				Monitor.Pulse(waiter);
			}

			Thread.Sleep(1000);
		}

		/// <summary>
		/// Starts logcat with the threadtime format on the main buffer, trying Runtime.Exec if
		/// ProcessBuilder yields null. If both fail it returns without capturing, and
		/// oldFileScanFinshed stays false.
		/// </summary>
		private void Main()
		{
			logcatProcess = new Java.Lang.ProcessBuilder("/system/bin/logcat", "-v", "threadtime", "-b", "main").RedirectErrorStream(true).Start();

			if(logcatProcess == null)
			{
				log.Warn("logcat try second way");
				logcatProcess = Java.Lang.Runtime.GetRuntime().Exec(new[]
				{
// ReSharper disable StringLiteralTypo
					"logcat", "-v", "threadtime", "-b", "main"
// ReSharper restore StringLiteralTypo
				});
			}

			if(logcatProcess == null)
			{
				log.Warn("logcat process creating failed");
				return;
			}

			// Runs before the first new plain log is created, because it compresses and deletes
			// every *.log file in the cache root.
			CheckOldFiles();

			try
			{
				string logDirectory = logPath;
				string arcDirectory = global::System.IO.Path.Combine(logPath, Archive);
				log.DebugFormat("logcat directory {0}", logPath);
				int pid = Android.OS.Process.MyPid();
				byte[] buffer = new byte[64 * 1024];
				var timeSpan = TimeSpan.FromMinutes(10);
				
				using(Stream se = logcatProcess.InputStream)
				{
					do
					{
						// Makes sure the archive folder exists before each new file pair is
						// created.
						Directory.CreateDirectory(arcDirectory);
						DateTime startTime = DateTime.Now;
						var endTime = DateTime.Now + timeSpan;
						string logFileName = string.Format("{0}/logcat_{1:yyyy_MM_dd_HH_mm}_{2}.log", logDirectory, startTime, pid);
						string archiveFileName;
						int index = 0;

						// Raises the index until the name is neither the archive just closed nor
						// an existing file, since two rounds can start within the same minute.
						do
						{
							archiveFileName = string.Format("{0}/logcat_{1:yyyy_MM_dd_HH_mm}_{2}_{3}.log.gz", arcDirectory, startTime, index++, pid);
						} while(currentArchiveName == archiveFileName || File.Exists(archiveFileName));

						// Added before writing starts, so a crash report sent during capture also
						// attaches this partial archive.
						logList.Add(archiveFileName);
						currentArchiveName = archiveFileName;
						int totalRead = 0;
						logArchviveMaxSize = (int) (LogManager.MaxFileSize*0.9);

						try
						{
							using(FileStream logfilestream = File.Create(logFileName))
							using(FileStream sourceArchiveFilestream = File.Create(archiveFileName))
							using(GZipStream archiveFilestream = new GZipStream(sourceArchiveFilestream, CompressionMode.Compress))
							{
								// Starts at the buffer size, so the first pass waits only one
								// second and skips the flush.
								int count = 64 * 1024;

								do
								{
									lock(waiter)
									{
										// A short last read means logcat is mostly idle: pending
										// compressed data is flushed to disk and the next wait is
										// ten seconds. After a read over 16 KiB the wait drops to
										// one second.
										if(count < 16 * 1024)
										{
											archiveFilestream.Flush();
											sourceArchiveFilestream.Flush();
										}

										Monitor.Wait(waiter, count > 16*1024 ? new TimeSpan(0, 0, 1) : new TimeSpan(0, 0, 10));
									}

									count = se.Read(buffer, 0, buffer.GetLength(0));
									// Every chunk goes to both the compressed archive and the
									// plain log.
									archiveFilestream.Write(buffer, 0, count);
									logfilestream.Write(buffer, 0, count);
									totalRead += count;

									// When the ten-minute window ends, the file closes only if the
									// archive on disk or its stream exceeds logArchviveMaxSize;
									// otherwise a new window starts. Within a window, more than
									// ten times that limit of raw bytes also closes it, for
									// example 9,000,000 bytes when the limit is 900,000.
									if(endTime < DateTime.Now)
									{
										var info = new FileInfo(archiveFileName);

										if((info.Length > 0 || sourceArchiveFilestream.Length > 0) && (info.Length > logArchviveMaxSize || sourceArchiveFilestream.Length > logArchviveMaxSize))
										{
											break;
										}

										endTime = DateTime.Now + timeSpan;
									}
									else
									{
										if(totalRead > logArchviveMaxSize*10)
										{
											break;
										}
									}

									if(DateTime.Now - startTime > logPeriod)
									{
										break;
									}

									// The halt deadline ends capture for good, not just for this
									// file.
									if(haltTime < DateTime.Now)
									{
										finished = true;
									}
								} while(!finished);

								// Flushed and closed here so the archive is complete before
								// subscribers are told about it.
								archiveFilestream.Flush();
								sourceArchiveFilestream.Flush();
								archiveFilestream.Close();
								sourceArchiveFilestream.Close();
								logfilestream.Close();
							}

							try
							{
								// After a normal rotation the plain copy is deleted. When capture
								// ended through finished the plain copy stays, and CheckOldFiles
								// archives it on the next start.
								if(!finished)
								{
									File.Delete(logFileName);
								}

								OnNewFileAvaiable(archiveFileName);
							}
							catch(Exception ex)
							{
								Android.Util.Log.Error(GetType().ToString(), "Exception ex=" + ex.FlattenException());
							}
						}
						catch(System.IO.IOException ex)
						{
							// An I/O error ends only this file pair; the outer loop then starts a
							// new one unless finished is set.
							Android.Util.Log.Error(GetType().ToString(), "IOException ex=" + ex.FlattenException());
						}
						catch(Java.IO.IOException ex)
						{
							Android.Util.Log.Error(GetType().ToString(), "IOException ex=" + ex.FlattenException());
						}
						catch(Exception ex)
						{
							Android.Util.Log.Error(GetType().ToString(), "Exception ex=" + ex.FlattenException());
						}
					} while(!finished);
				}
			}
			catch(Exception ex)
			{
				Android.Util.Log.Error(GetType().ToString(), "Exception ex=" + ex.FlattenException());
			}
			finally
			{
				// The logcat child process is destroyed however Main leaves the try block.
				logcatProcess.Destroy();
			}
		}

		/// <summary>
		/// Compresses each plain log left in the cache root into archive/&lt;name&gt;_old.log.gz,
		/// deletes the original and raises NewFileAvailable for it. Any exception stops the scan
		/// and leaves oldFileScanFinshed false, so GetLogList stays empty for the rest of the
		/// process.
		/// </summary>
		private void CheckOldFiles()
		{
			try
			{
				Directory.CreateDirectory(Path.Combine(logPath, Archive));

				foreach(string logFileName in Directory.EnumerateFiles(logPath, "*.log", SearchOption.TopDirectoryOnly))
				{
					string arhiveFileName = Path.Combine(logPath, Archive, Path.GetFileNameWithoutExtension(logFileName) + "_old.log.gz");

					using(FileStream logfilestream = File.OpenRead(logFileName))
					using(FileStream sourceArchiveFilestream = File.Create(arhiveFileName))
					using(GZipStream archiveFilestream = new GZipStream(sourceArchiveFilestream, CompressionMode.Compress))
					{
						logfilestream.CopyTo(archiveFilestream);
						archiveFilestream.Close();
						sourceArchiveFilestream.Close();
						logfilestream.Close();
					}

					File.Delete(logFileName);
					OnNewFileAvaiable(arhiveFileName);
				}

				oldFileScanFinshed = true;
			}
			catch(Exception ex)
			{
				Android.Util.Log.Error(GetType().ToString(), "Exception ex=" + ex.FlattenException());
			}
		}
	}
}
