/*
 * Represents one stored file: its metadata, which can be serialized to XML, plus the operations
 * that write, read, copy and delete the bytes on disk at FileName. Setting Parent links two
 * versions both ways, and the parent holds the newer version only through a weak reference. Writes
 * and copies run on the thread pool. Before touching the disk they replace a missing or non-rooted
 * FileName with a generated full path, and afterwards they refresh Length and, in most cases,
 * Checksum from the file on disk. Changing FileName or Type clears RelativeName, and instances
 * sort with the most recently changed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts.Logger;
using File = Pelbevio.InTouch.InTouchService.Contracts.Objects.File;

namespace Pelbevio.InTouch.DataStorage.Objects
{
    /// <summary>
    /// The XML type name and namespace given here, not the class name, identify stored elements of
    /// this class.
    /// </summary>
    [XmlType(TypeName = "FileContainerFile", AnonymousType = true, Namespace="http://schemas.example/FilesContainer")]
    public sealed class FileEx : File, IFileEx, IComparable<FileEx>
    {
        private static readonly ILog log = Pelbevio.Mobile.Common.Logger.LogManager.GetLogger(typeof(FileEx));
        private string fileName;
        private FileType type;
        private TransmissionStatus transmitted;
        private IFile parent;
        /// <summary>
        /// Weak reference to the newer version, so a parent does not keep its revision alive;
        /// Revision yields null once the target is collected.
        /// </summary>
        private WeakReference<IFile> revisionRef;

        /// <summary>
        /// Every new instance gets a fresh Guid, and all three timestamps take one UtcNow value, so
        /// they start equal; Transmitted goes through its setter, which never stamps
        /// LastChangeTimestamp when either side is Undefined.
        /// </summary>
        public FileEx()
        {
            this.Guid = System.Guid.NewGuid();
            this.Transmitted = TransmissionStatus.Undefined;
            this.Usages = new HashSet<object>();
            DateTime now = DateTime.UtcNow;
            this.CreationTimestamp = now;
            this.Timestamp = now;
            this.LastChangeTimestamp = now;
        }

        /// <summary>
        /// The key is built from FileName, so it changes whenever a write or copy replaces the
        /// path, e.g. /data/a.jpg gives IFile_/data/a.jpg.
        /// </summary>
        public string UniqueName => "IFile_" + this.FileName;

        public string SessionId { get; set; }

        public Guid? ParentGuid { get; set; }

        /// <summary>
        /// The parent of this file, typically containing the checksum of the file.
        /// </summary>
        [XmlIgnore]
        public override IFile Parent
        {
            get => this.parent;
            set
            {
                // Only an IFileEx parent gets the back link: its Guid is kept in the serialized
                // ParentGuid and its Revision points at this file. For any other value, null
                // included, the previous parent stops naming this file as its revision, but only
                // if it still does.
                if (value is IFileEx file)
                {
                    this.ParentGuid = value.Guid;
                    file.Revision = this;
                }
                else if (this.parent?.Revision == this)
                {
                    this.parent.Revision = null;
                }

                // The field is assigned last, so the checks above still see the previous parent.
                this.parent = value;
            }
        }

        /// <summary>
        /// This file is a new version of an other file.
        /// </summary>
        [XmlIgnore]
        public override IFile Revision
        {
            get
            {
                if (this.revisionRef != null && this.revisionRef.TryGetTarget(out IFile revision))
                {
                    return revision;
                }

                return null;
            }
            // Each assignment wraps the value in a new weak reference; assigning null makes the
            // getter return null.
            set => this.revisionRef = new WeakReference<IFile>(value);
        }

        /// <summary>
        /// Full path to the actual file.
        /// </summary>
        [XmlIgnore]
        public override string FileName
        {
            get
            {
                return this.fileName;
            }

            set
            {
                // Setting a path discards RelativeName, so RelativeName has to be assigned after
                // FileName to keep its value.
                this.RelativeName = null;
                this.fileName = value;
            }
        }

        /// <summary>
        /// Optional relative path to fileName
        /// </summary>
        public string RelativeName { get; set; }

        /// <summary>
        /// The type gets set in InTouch / Application charm depending on the file type.
        /// </summary>
        public override FileType Type
        {
            get
            {
                return this.type;
            }

            set
            {
                // Changing the type also discards RelativeName.
                this.RelativeName = null;
                this.type = value;
            }
        }

        /// <summary>
        /// Indicates whether the file has been transmitted or not.
        /// </summary>
        public sealed override TransmissionStatus Transmitted
        {
            get
            {
                return this.transmitted;
            }

            set
            {
                if (this.transmitted != value)
                {
                    // Only a change between two defined states counts: moving from Undefined to a
                    // defined state, or back to Undefined, is stored silently, while moving on to
                    // another defined state logs and stamps LastChangeTimestamp. Assigning the
                    // current value does nothing.
                    if (this.transmitted != TransmissionStatus.Undefined && value != TransmissionStatus.Undefined)
                    {
                        log.Debug($"Transmitted {Guid} new state {value} prev state {this.transmitted}");
                        this.LastChangeTimestamp = DateTime.UtcNow;
                    }

                    this.transmitted = value;
                }
            }
        }

        /// <summary>
        /// Binary content, null if unkonwn.
        /// </summary>
        [XmlIgnore]
        public override byte[] BinaryContent
        {
            get
            {
                try
                {
                    // The whole file is read on every access; any failure, such as a missing file
                    // or a null FileName, is logged and gives null.
                    return System.IO.File.ReadAllBytes(this.FileName);
                }
                catch (Exception e)
                {
                    log.Error(e);
                    return null;
                }
            }
        }

        [XmlIgnore]
        public HashSet<object> Usages { get; }

        public int? ModificationCounter { get; set; }

        public bool Sent { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        [XmlIgnore]
        public bool IsAutoSyncEnabled => InTouchService.Contracts.FileExtensions.IsAutoSyncEnabled(this);

        /// <summary>
        /// Takes the metadata of fileToClone, including its Guid, so both objects share one
        /// identity, while the three timestamps restart at the current UTC time.
        /// </summary>
        public async Task CloneAsync(IFile fileToClone, bool copy = true)
        {
            DateTime now = DateTime.UtcNow;

            log.Trace($"++Clone file {fileToClone.Guid} {fileToClone.FileName} {fileToClone.Type}");
            this.Checksum = fileToClone.Checksum;
            this.CompanyId = fileToClone.CompanyId;
            this.CreationTimestamp = now;
            this.Timestamp = now;
            this.Guid = fileToClone.Guid;
            this.LastChangeTimestamp = now;
            this.StationId = fileToClone.StationId;
            this.TaNr = fileToClone.TaNr;
            this.ToNr = fileToClone.ToNr;
            this.Type = fileToClone.Type;
            this.VehicleId = fileToClone.VehicleId;
            this.FileName = fileToClone.FileName;
            this.MessageGuid = fileToClone.MessageGuid;
            this.ExternalUrl = fileToClone.ExternalUrl;

            // With copy set, and only if FileName is not already under the directory generated for
            // this file, a new file name is generated and assigned to both this object and
            // fileToClone; no bytes are moved here, only the two FileName values change.
            if (copy)
            {
                await Task.Run(() =>
                {
                    string dir = FileStorageHelper.GenerateDirectoryName(this);

                    if (!this.FileName.StartsWith(dir))
                    {
                        string filePath = FileStorageHelper.GenerateFileName(dir, this, false);
                        this.FileName = filePath;
                        fileToClone.FileName = filePath;
                    }

                    log.Trace($"--Clone file {this.Guid} {this.FileName}");
                });
            }
        }

        public bool Exists()
        {
            return System.IO.File.Exists(this.FileName);
        }

        /// <summary>
        /// Runs on the thread pool; start is the offset in the file, while bytes are always taken
        /// from data beginning at index 0.
        /// </summary>
        public Task WriteAsync(byte[] data, int start, int count, bool checksum = true)
        {
            log.Trace($"++Write file {data?.Length} {start} {count}");
            return Task.Run(() =>
            {
                // A null or non-rooted name is replaced by a generated full path before any I/O.
                if (this.FileName == null || !this.FileName.StartsWith("/"))
                {
                    this.FileName = FileStorageHelper.GenerateFullPath(this, false);
                }

                string dirName = System.IO.Path.GetDirectoryName(this.FileName);
                if (!string.IsNullOrWhiteSpace(dirName))
                {
                    Directory.CreateDirectory(dirName);
                    // A null data array deletes the file and returns at once, leaving Length and
                    // Checksum unchanged.
                    if (data == null)
                    {
                        var fileInfo = new FileInfo(this.FileName);
                        fileInfo.Delete();
                        return;
                    }

                    // At offset 0 the file is recreated and older content is dropped; otherwise
                    // existing bytes are kept and overwritten or extended from start, e.g. 100
                    // existing bytes, start 50 and count 100 give a 150-byte file.
                    if (start == 0)
                    {
                        using (Stream stream = new FileStream(this.FileName, FileMode.Create, FileAccess.Write))
                        {
                            stream.Write(data, 0, count);
                        }
                    }
                    else
                    {
                        using (Stream stream = System.IO.File.OpenWrite(this.FileName))
                        {
                            stream.Seek(start, SeekOrigin.Begin);
                            stream.Write(data, 0, count);
                        }
                    }

                    // Length comes from the file on disk, not from count; with checksum false the
                    // old Checksum is kept even though the content changed.
                    this.Length = (int)new System.IO.FileInfo(this.FileName).Length;
                    if (checksum)
                    {
                        this.Checksum = FileStorageHelper.CalculateChecksum(this.FileName);
                    }
                }
                else
                {
                    // Without a directory part nothing is written, and the task still completes
                    // without error.
                    log.Error($"{this.FileName} could not be written.");
                }

                log.Debug($"Write file {this.Guid} {this.Type} {this.FileName}");
                log.Trace($"--Write file {data?.Length} {start} {count}");
            });
        }

        /// <summary>
        /// Copies from the stream's current position to its end and leaves the stream open for the
        /// caller; Checksum is always recomputed.
        /// </summary>
        public Task WriteAsync(Stream stream)
        {
            log.Trace($"++Write file stream");
            return Task.Run(() =>
            {
                if (this.FileName == null || !this.FileName.StartsWith("/"))
                {
                    this.FileName = FileStorageHelper.GenerateFullPath(this, false);
                }

                string dirName = System.IO.Path.GetDirectoryName(this.FileName);
                if (!string.IsNullOrWhiteSpace(dirName))
                {
                    Directory.CreateDirectory(dirName);
                    // Create truncates an existing file, so Length covers only the new content.
                    using (Stream fileStream = System.IO.File.Create(this.FileName))
                    {
                        stream.CopyTo(fileStream);
                    }

                    this.Length = (int)new System.IO.FileInfo(this.FileName).Length;
                    this.Checksum = FileStorageHelper.CalculateChecksum(this.FileName);
                }
                else
                {
                    log.Error($"{this.FileName} could not be written.");
                }

                log.Debug($"Write file stream {this.Guid} {this.Type} {this.FileName}");
                log.Trace($"--Write file stream");
            });
        }

        /// <summary>
        /// Recomputes the checksum of the file at FileName and compares it with the stored value.
        /// </summary>
        public bool CheckChecksum()
        {
            return this.Checksum == FileStorageHelper.CalculateChecksum(this.FileName);
        }

        /// <summary>
        /// Checks run synchronously and only the read itself is awaited; null stands for an empty
        /// name, a missing file, a start at or past the end, or a short read.
        /// </summary>
        public async Task<byte[]> ReadAsync(int start, int count)
        {
            log.Trace($"++Read file {start} {count}");
            if (string.IsNullOrWhiteSpace(this.FileName))
            {
                return null;
            }

            var fiAll = new System.IO.FileInfo(this.FileName);
            if (!fiAll.Exists)
            {
                return null;
            }

            int length = (int)fiAll.Length;
            if (start >= length)
            {
                return null;
            }
            // A range past the end is clamped: a 100-byte file with start 80 and count 50 reads 20
            // bytes.
            if (start + count > length)
            {
                count = length - start;
            }

            var buf = new byte[count];
            using (Stream stream = System.IO.File.OpenRead(this.FileName))
            {
                stream.Seek(start, SeekOrigin.Begin);
                // Only one read call is made; if it returns fewer bytes, the method gives null
                // rather than a partial buffer.
                int readbytecount = await stream.ReadAsync(buf, 0, count);
                if (readbytecount != count)
                {
                    log.Error($"ReadAsync {this.Guid} {this.Type} {this.FileName} read different than expected real {readbytecount} expected {count}");
                    return null;
                }
            }

            log.Debug($"Read file {this.Guid} {this.Type} {this.FileName}");
            log.Trace($"--Read file {start} {count}");
            return buf;
        }

        public Task CopyAsync(string path)
        {
            log.Trace($"++Copy file {path} {this.Type}");
            return Task.Run(() =>
            {
                try
                {
                    // FileName is set to the source first because the target path is generated
                    // from this object.
                    this.FileName = path;
                    string fileName = FileStorageHelper.GenerateFullPath(this, false);
                    if (!string.IsNullOrWhiteSpace(fileName))
                    {
                        if (path == fileName && this.Type == FileType.Sign)
                        {
                            // this really should not be happening
                            log.Debug($"Copy skip {path} {fileName} {this.Type}");
                        }
                        else
                        {
                            // Throws if the target exists; the error is logged and rethrown.
                            System.IO.File.Copy(path, fileName);
                        }

                        // The object then points to the target, and Length and Checksum are read
                        // from it, also in the skipped case where source and target are the same
                        // path.
                        this.FileName = fileName;
                        this.Length = (int)new System.IO.FileInfo(this.FileName).Length;
                        this.Checksum = FileStorageHelper.CalculateChecksum(fileName);
                    }
                    else
                    {
                        log.Error($"{this.FileName} could not be copied.");
                    }

                    log.Debug($"Copy file {this.Guid} {this.Type} To: {this.FileName} From: {path}");
                    log.Trace($"--Copy file {path} {this.Type}");
                }
                catch (Exception e)
                {
                    log.Error(e);
                    throw;
                }
            });
        }

        public Task DeleteAsync()
        {
            return new System.IO.FileInfo(this.FileName).DeleteSafelyAsync();
        }

        /// <summary>
        /// Negated so that later changes sort first: 10:00 compared with 09:00 gives -1, which puts
        /// the 10:00 file ahead.
        /// </summary>
        public int CompareTo(FileEx other)
        {
            return this.LastChangeTimestamp.CompareTo(other.LastChangeTimestamp) * -1;
        }

        public override string ToString()
        {
            // Falls back to RelativeName when FileName is null.
            return $"File Guid {this.Guid} FileName {this.FileName ?? this.RelativeName} Length {this.Length} Type {this.Type} Transmitted {this.Transmitted} Checksum {this.Checksum} StationId {this.StationId} ExternalUrl {this.ExternalUrl} LastChangeTimestamp {this.LastChangeTimestamp}";
        }
    }
}
