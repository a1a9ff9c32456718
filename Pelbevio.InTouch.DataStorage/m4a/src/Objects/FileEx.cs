using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataStorage.Objects
{
    /// <summary>
    /// The file record of the file container (filecontainer.xml); the content stays on disk under FileName.
    /// The older form of 008's FileEx, over the M4A file record (007).
    /// </summary>
    public sealed class FileEx : DataAccess.Objects.File, IFileEx
    {
        public FileEx()
        {
            this.Guid = Guid.NewGuid();
            this.CreationTimestamp = this.LastChangeTimestamp = DateTime.UtcNow;
        }

        [XmlIgnore]
        public override byte[] BinaryContent => this.Exists() ? System.IO.File.ReadAllBytes(this.FileName) : null;

        /// <summary>
        /// Writes count bytes at start (0 replaces the file); a name that is not a full path is made one first.
        /// </summary>
        public async Task WriteAsync(byte[] data, int start, int count, bool checksum = true)
        {
            if (string.IsNullOrEmpty(this.FileName) || !Path.IsPathRooted(this.FileName))
            {
                // A report's folder is named by its content's checksum (FileStorageHelper).
                this.Checksum ??= Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data.AsSpan(0, count)));
                this.FileName = FileStorageHelper.GenerateFullPath(this);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(this.FileName));
            using (var stream = new FileStream(this.FileName, start == 0 ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write))
            {
                stream.Seek(start, SeekOrigin.Begin);
                await stream.WriteAsync(data, 0, count);
            }

            this.Refresh(checksum);
        }

        public async Task<byte[]> ReadAsync(int start, int count)
        {
            if (!this.Exists())
            {
                return null;
            }

            using (var stream = System.IO.File.OpenRead(this.FileName))
            {
                if (start >= stream.Length)
                {
                    return null;
                }

                var buffer = new byte[Math.Min(count, stream.Length - start)];
                stream.Seek(start, SeekOrigin.Begin);
                await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
                return buffer;
            }
        }

        /// <summary>
        /// Copies the file at path into the storage folder of this record.
        /// </summary>
        public Task CopyAsync(string path) => Task.Run(() =>
        {
            this.FileName = path;
            string target = FileStorageHelper.GenerateFullPath(this);
            System.IO.File.Copy(path, target);
            this.FileName = target;
            this.Refresh(true);
        });

        public Task DeleteAsync() => Task.Run(() =>
        {
            if (this.Exists())
            {
                System.IO.File.Delete(this.FileName);
            }
        });

        /// <summary>
        /// Takes over the server's record of a file (same Guid); its content is stored under a name of this storage.
        /// </summary>
        public Task CloneAsync(IFile file)
        {
            this.Guid = file.Guid;
            this.Checksum = file.Checksum;
            this.CompanyId = file.CompanyId;
            this.VehicleId = file.VehicleId;
            this.StationId = file.StationId;
            this.TaNr = file.TaNr;
            this.ToNr = file.ToNr;
            this.Type = file.Type;
            this.MessageGuid = file.MessageGuid;
            this.ExternalUrl = file.ExternalUrl;
            this.FileName = file.FileName;
            this.FileName = FileStorageHelper.GenerateFullPath(this);
            this.CreationTimestamp = this.LastChangeTimestamp = DateTime.UtcNow;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The content was written by others (camera, signature): length and checksum are read anew.
        /// </summary>
        public Task UpdateAsync() => Task.Run(() => this.Refresh(true));

        public bool Exists() => !string.IsNullOrEmpty(this.FileName) && System.IO.File.Exists(this.FileName);

        public bool CheckChecksum() => this.Exists() && this.Checksum == FileStorageHelper.CalculateChecksum(this.FileName);

        private void Refresh(bool checksum)
        {
            this.Length = (int)new FileInfo(this.FileName).Length;
            if (checksum)
            {
                this.Checksum = FileStorageHelper.CalculateChecksum(this.FileName);
            }

            this.LastChangeTimestamp = DateTime.UtcNow;
        }
    }
}
