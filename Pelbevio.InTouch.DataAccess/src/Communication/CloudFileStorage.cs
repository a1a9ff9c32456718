/*
 * Moves files between the device and Azure blob storage in chunks whose size adapts to how long
 * each chunk took, resuming from whatever is already stored. Uploads and downloads first ask
 * GetFileInfoAsync for the blob's length, then loop over chunks while UpdateChunk resizes the next
 * one from the time the last took. Containers are cached per file type, and the cache is emptied
 * whenever ConnectionString changes, so ConnectionString must be set before any transfer. The
 * public transfer methods catch exceptions, log them and set PoorQuality instead of throwing.
 */
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WAStorage = Microsoft.WindowsAzure.Storage;
using WAStorageBlob = Microsoft.WindowsAzure.Storage.Blob;

namespace Pelbevio.InTouch.DataAccess.Communication
{
	internal class CloudFileStorage
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(CloudFileStorage));
		/// <summary>
		/// Any single storage call slower than this is logged as a warning.
		/// </summary>
		private static readonly TimeSpan warnLevel = TimeSpan.FromSeconds(3);

		/// <summary>
		/// Cache filled lazily by GetContainer.
		/// </summary>
		private readonly IDictionary<FileType, CloudBlobContainer> containers;
		private readonly INetworkState networkState;
		private string connectionString;

		public CloudFileStorage(INetworkState networkState)
		{
			this.networkState = networkState;

			containers = new Dictionary<FileType, CloudBlobContainer>(2, new FileTypeComparer());

			OperationContext = new WAStorage.OperationContext
			{
				LogLevel = WAStorage.LogLevel.Warning
			};
		}

		/// <summary>
		/// This class only ever sets this to true, after a failed transfer or a bad checksum.
		/// </summary>
		public bool PoorQuality
		{
			get;
			set;
		}

		public string ConnectionString
		{
			get
			{
				return connectionString;
			}
			set
			{
				// Cached containers belong to the old account, so they are dropped and rebuilt on
				// next use.
				if (connectionString != value)
				{
					containers.Clear();
					connectionString = value;
				}
			}
		}

		/// <summary>
		/// Null is passed to the storage calls, so they run without an access condition.
		/// </summary>
		private WAStorage.AccessCondition AccessCondition
		{
			get
			{
				return null;
			}
		}

		private WAStorage.OperationContext OperationContext { get; }

		/// <summary>
		/// Null means the storage client's default request options apply.
		/// </summary>
		private WAStorageBlob.BlobRequestOptions BlobRequestOptions
		{
			get
			{
				return null;
			}
		}

		public async Task<UploadFileResult> UploadFileAsync(IFileEx file, CancellationToken token)
		{
			try
			{
				log.Debug(string.Format("UploadFile {0}", file));

				if (CanFileBeIgnored(file))
				{
					return UploadFileResult.Ignored;
				}

				int chunkSize = 4096;

				// The blob's current length is the resume point; a missing blob gives -1, which
				// becomes 0 so the first chunk creates the blob.
				int offset = await GetFileInfoAsync(file.Type, file.ExternalUrl, token);
				if (offset < 0)
				{
					offset = 0;
				}

				var timer = System.Diagnostics.Stopwatch.StartNew();

				// On cancellation the loop stops early and the length check below reports Failed.
				while (!token.IsCancellationRequested && offset < file.Length)
				{
					timer.Restart();
					byte[] buf = await file.ReadAsync(offset, chunkSize);
					await UploadFileAsync(file.Type, file.ExternalUrl, buf, offset, token);

					timer.Stop();
					// Advances by the bytes actually read, which may be fewer than chunkSize near
					// the end of the file.
					offset += buf.Length;
					chunkSize = UpdateChunk(timer.Elapsed, chunkSize);
				}

				// Asks the server again so success reflects what the blob really holds.
				offset = await GetFileInfoAsync(file.Type, file.ExternalUrl, token);
				return offset >= file.Length ? UploadFileResult.Uploaded : UploadFileResult.Failed;
			}
			catch (Exception ex)
			{
				PoorQuality = true;
				log.Error(string.Format("UploadFile failed {0} {1}", file, networkState.DebugInfo), ex);

				string logFileBase = file?.FileName ?? string.Empty;
				bool exists;
				try
				{
					// FileInfo can throw for an unusable path, which is treated as the file not
					// existing.
					exists = new FileInfo(logFileBase).Exists;
				}
				catch
				{
					exists = false;
				}

				// A log file that has vanished locally cannot be retried, so it is reported as
				// Ignored; every other failure is Failed.
				if (file?.Type == FileType.TraceLog
					|| file?.Type == FileType.CrashLog)
				{
					if (!exists)
					{
						log.Error(string.Format("Upload failed for log file {0}. File will be ignored because it doesn't exist anymore.", file));
						return UploadFileResult.Ignored;
					}
				}

				return UploadFileResult.Failed;
			}
		}

		public async Task<bool> DownloadFileAsync(IFileEx file, CancellationToken token)
		{
			try
			{
				log.Debug(string.Format("DownloadFile {0}", file));

				if (file.Type == FileType.TraceLog)
				{
					log.Info(string.Format("Download of file was skipped because it's a log file: {0}", file));
					file.Transmitted = TransmissionStatus.Transmitted;
					return true;
				}

				int chunkSize = 4096;
				var timer = System.Diagnostics.Stopwatch.StartNew();

				// The blob's length is the target size; a missing blob ends the download as a
				// failure.
				int fileLen = await GetFileInfoAsync(file.Type, file.ExternalUrl, token);
				if (fileLen < 0)
				{
					return false;
				}

				// Bytes already in the local file are the resume point.
				int length = file.Length ?? 0;
				while (!token.IsCancellationRequested && fileLen > length)
				{
					timer.Restart();
					// Trims the last chunk to the blob's end: with fileLen 10000, length 8192 and
					// chunkSize 4096, the request becomes 1808 bytes.
					if (length + chunkSize > fileLen)
					{
						chunkSize = fileLen - length;
					}

					byte[] buf = await GetFilesContentAsync(file.Type, file.ExternalUrl, length, chunkSize, token);
					if (buf != null && buf.Length > 0)
					{
						await file.WriteAsync(buf, length, buf.Length, false);
						// Length is re-read from the file instead of adding buf.Length, so it
						// tracks what was actually stored; a null buffer from a short read leaves
						// it unchanged and the same range is requested again.
						length = file.Length ?? 0;
					}

					timer.Stop();
					chunkSize = UpdateChunk(timer.Elapsed, chunkSize);
				}

				// Reached only when the local file holds the whole blob; after cancellation it
				// falls through to return false.
				if (fileLen <= file.Length)
				{
					if (!file.CheckChecksum())
					{
						log.Error(string.Format("DownloadFile incorrect size or checksum {0} blob size {1}", file, fileLen));
						// A corrupt copy is removed and its length reset so the next attempt
						// restarts from zero.
						await file.DeleteAsync();
						file.Length = 0;
						PoorQuality = true;
						return false;
					}

					file.Transmitted = TransmissionStatus.Transmitted;
					log.Debug(string.Format("DownloadFile finished {0}", file));
					return true;
				}
			}
			catch (Exception x)
			{
				PoorQuality = true;
				log.Error(string.Format("DownloadFile failed {0} {1}", file, networkState.DebugInfo), x);
			}

			return false;
		}

		public bool CanFileBeIgnored(IFileEx file)
		{
			if (file == null)
			{
				return true;
			}

			// Log and crash files are skipped unless the logging threshold is Debug or lower.
			if ((file.Type == FileType.TraceLog ||
				 file.Type == FileType.CrashLog) &&
				 LogManager.Threshold.CompareTo(Level.Debug) > 0)
			{
				log.Info(string.Format("Upload of file was skipped because log level is {0} and it's a log/crash file: {1}", LogManager.Threshold, file));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Scales the chunk by the last chunk's duration: 4096 bytes in 2 s gives 16384, 20 s keeps
		/// 4096, 50 s gives 1024.
		/// </summary>
		private int UpdateChunk(TimeSpan elapsed, int chunk)
		{
			double ticks = elapsed.TotalSeconds;
			if (ticks < 5)
			{
				return chunk * 4;
			}
			else if (ticks < 15)
			{
				return chunk * 2;
			}
			else if (ticks < 30)
			{
				return chunk;
			}
			else if (ticks < 45)
			{
				return chunk / 2;
			}

			return chunk / 4;
		}

		private async Task UploadFileAsync(FileType type, string blobName, byte[] binaryContent, int startIdx, CancellationToken token)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			var container = GetContainer(type);
			var blob = container.GetAppendBlobReference(blobName);
			// At offset zero the whole append blob is created or replaced with this chunk; later
			// chunks are appended at the blob's end, so they must arrive in order.
			if (startIdx == 0)
			{
				await blob.UploadFromByteArrayAsync(binaryContent, startIdx, binaryContent.Length, AccessCondition, BlobRequestOptions, OperationContext, token);
			}
			else
			{
				await blob.AppendFromByteArrayAsync(binaryContent, 0, binaryContent.Length, AccessCondition, BlobRequestOptions, OperationContext, token);
			}

			if (watch.Elapsed > warnLevel)
			{
				log.Warn(string.Format("UploadFile {0} took {1} len:{2}", blobName, watch.Elapsed, binaryContent.Length));
			}
		}

		private async Task<byte[]> GetFilesContentAsync(FileType type, string fileName, int start, int length, CancellationToken token)
		{
			log.Debug(string.Format("GetFilesContent {0} {1} {2} {3}", type, fileName, start, length));

			var container = GetContainer(type);
			WAStorageBlob.CloudBlob blob = container.GetBlobReference(fileName);

			var content = new byte[length];

			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			// The returned count is checked so a short read is reported as null instead of a
			// partly filled buffer.
			var read = await blob.DownloadRangeToByteArrayAsync(content, 0, start, length, AccessCondition, BlobRequestOptions, OperationContext, token);
			if (watch.Elapsed > warnLevel)
			{
				log.Warn(string.Format("GetFilesContent {0} took {1} length {2}", fileName, watch.Elapsed, length));
			}

			if (read != length)
			{
				log.Error(string.Format("GetFilesContent {0} {1} read different than expected read {2} len {3}", type, fileName, read, length));
				return null;
			}

			return content;
		}

		private async Task<int> GetFileInfoAsync(FileType type, string fileName, CancellationToken token)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

			var container = GetContainer(type);
			WAStorageBlob.CloudBlob blob = container.GetBlobReference(fileName);

			bool exists = await blob.ExistsAsync(BlobRequestOptions, OperationContext, token);

			if (watch.Elapsed > warnLevel)
			{
				log.Warn(string.Format("GetFileInfo {0} took {1}", fileName, watch.Elapsed));
			}

			if (!exists)
			{
				log.Warn("GetFileInfo failed " + fileName);
				return -1;
			}

			// The blob length is narrowed to int, which the offset arithmetic in both transfer
			// loops relies on.
			return (int)blob.Properties.Length;
		}

		private CloudBlobContainer GetContainer(FileType type)
		{
			// A client is built on every call but is used only when the container is not cached
			// yet.
			var client = new CloudBlobClient(new Uri(ConnectionString));

			if (!containers.TryGetValue(type, out CloudBlobContainer container))
			{
				string contName;
				// Trace and crash logs go to the "logs" container; every other file type goes to
				// "customer".
				if (type == FileType.TraceLog ||
					type == FileType.CrashLog)
				{
					contName = "logs";
				}
				else
				{
					contName = "customer";
				}
				container = client.GetContainerReference(contName);
				containers[type] = container;
			}

			return container;
		}

		private class FileTypeComparer : IEqualityComparer<FileType>
		{
			public bool Equals(FileType x, FileType y)
			{
				return x == y;
			}

			public int GetHashCode(FileType obj)
			{
				return obj.GetHashCode();
			}
		}
	}
}
