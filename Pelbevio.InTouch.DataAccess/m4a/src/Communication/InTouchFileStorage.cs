/*
 * Moves a file's bytes between the local file and a block blob. Both transfers catch every
 * exception and return false instead of throwing. ConnectionString must be set before either call,
 * because each call parses it again to reach the blob; a missing or bad string fails inside the
 * same catch. PoorQuality is only ever set to true by this class and never cleared here, so
 * resetting it is up to the caller.
 */
namespace Pelbevio.InTouch.DataAccess.Communication
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Blob;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts;
    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    /// The company's blob storage (its connection string comes with the vehicle session): a file's
    /// content goes up to, or comes down from, the blob named by its ExternalUrl. A failure marks the
    /// connection as poor.
    /// </summary>
    internal class InTouchFileStorage
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(InTouchFileStorage));

        private readonly IApplicationInfoProvider appInfoProvider;

        public InTouchFileStorage(IApplicationInfoProvider appInfoProvider)
        {
            this.appInfoProvider = appInfoProvider;
        }

        public string ConnectionString { get; set; }

        public bool PoorQuality { get; set; }

        public async Task<bool> UploadFile(IFileEx file, CancellationToken token)
        {
            try
            {
                // A null Length reads zero bytes, so an empty blob is uploaded rather than the
                // call failing.
                var content = await file.ReadAsync(0, file.Length ?? 0);
                await this.GetBlob(file).UploadFromByteArrayAsync(content, 0, content.Length, null, null, null, token);
                return true;
            }
            catch (Exception ex)
            {
                this.OnError("UploadFile", file, ex);
                return false;
            }
        }

        /// <summary>
        /// A downloaded file whose checksum does not match is deleted again and counts as not downloaded.
        /// </summary>
        public async Task<bool> DownloadFile(IFileEx file, CancellationToken token)
        {
            try
            {
                var blob = this.GetBlob(file);
                await blob.FetchAttributesAsync(null, null, null, token);
                // Properties.Length is filled by the FetchAttributesAsync call above, so that call
                // must stay before this buffer is sized.
                var content = new byte[blob.Properties.Length];
                await blob.DownloadToByteArrayAsync(content, 0, null, null, null, token);
                await file.WriteAsync(content, 0, content.Length);
                // The content has already been written to the file at this point, which is why a
                // mismatch has to delete it again.
                if (!file.CheckChecksum())
                {
                    log.ErrorFormat("DownloadFile incorrect checksum {0}", file);
                    await file.DeleteAsync();
                    this.PoorQuality = true;
                    return false;
                }

                // The file is marked as transmitted only after its checksum has matched.
                file.Transmitted = TransmissionStatus.Transmitted;
                return true;
            }
            catch (Exception ex)
            {
                this.OnError("DownloadFile", file, ex);
                return false;
            }
        }

        private CloudBlockBlob GetBlob(IFileEx file)
        {
            // Log and crash files have their own container.
            var container = file.Type == FileType.CommunicationLog || file.Type == FileType.CrashReport ? "logs" : "customer";
            // For example, a CrashReport file with ExternalUrl "a/b" resolves to blob "a/b" in the
            // "logs" container, while any other file type uses "customer".
            return CloudStorageAccount.Parse(this.ConnectionString).CreateCloudBlobClient().GetContainerReference(container).GetBlockBlobReference(file.ExternalUrl);
        }

        private void OnError(string action, IFileEx file, Exception ex)
        {
            this.PoorQuality = true;
            // When appInfoProvider is null, the network state is left empty in the message.
            log.Error(string.Format("{0} failed {1} {2}", action, file, this.appInfoProvider?.GetNetworkState()), ex);
        }
    }
}
