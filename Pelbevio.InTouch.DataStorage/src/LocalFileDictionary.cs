/*
 * Keeps the metadata of locally cached files and checks it against the disk when it is built. The
 * constructor first turns the stored relative names into full paths, then links each file to its
 * parent, then drops every entry whose file is missing, empty or unreadable, and starts a save if
 * any entry was dropped. AddElem updates a known entry in place, and SaveAsync turns full paths
 * back into cache-relative names just before the base class writes the file.
 */
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using Objects;

    /// <summary>
    /// Keeps file metadata in "filecontainer.xml" in the private folder, keyed by file Guid. The
    /// path of a file is stored relative to the cache folder (FileName is not serialized), and
    /// parent links are restored from ParentGuid on load.
    /// </summary>
    public class LocalFileDictionary : LocalDictionary<IFileEx, Guid, FileEx>
    {
        private readonly string cacheDir;

        internal LocalFileDictionary(IDeviceFolders deviceFolders)
            : base("filecontainer.xml", deviceFolders.PrivateApplicationDir ?? string.Empty, file => file.Guid, EqualityComparer<Guid>.Default)
        {
            this.cacheDir = deviceFolders.CachedApplicationDir ?? string.Empty;
            foreach (var file in this.Values.OfType<FileEx>().Where(f => f.RelativeName != null))
            {
                var relativeName = file.RelativeName;
                // RelativeName is read before FileName is set and written back afterwards, so it
                // keeps its loaded value whatever the FileName setter does; for example, cache
                // folder "/cache" and relative name "docs/a.pdf" give "/cache/docs/a.pdf".
                file.FileName = Path.Combine(this.cacheDir, relativeName);
                file.RelativeName = relativeName;
            }

            // Load has finished, so every stored entry can be looked up here; a file whose parent
            // Guid is not stored keeps no parent.
            foreach (var file in this.Values.Where(f => f.ParentGuid.HasValue))
            {
                if (this.TryGetValue(file.ParentGuid.Value, out var parent))
                {
                    file.Parent = parent;
                }
            }

            // The Guids are gathered first and removed in a second pass; CheckDelete also
            // refreshes Length on the entries it keeps.
            IList<Guid> toDelete = this.Values
                .Where(CheckDelete)
                .Select(file => file.Guid)
                .ToList();

            if (toDelete.Any())
            {
                foreach (Guid guid in toDelete)
                {
                    this.TryRemove(guid, out var file);
                }

                // The save is started but not awaited, so the constructor returns before the file
                // is written.
                this.SaveAsync();
            }
        }

        public override void AddElem(IFileEx obj)
        {
            log.Debug($"Add id = {obj.Guid} path = {obj.FileName}, type = {obj.Type} len = {obj.Length}");

            // An unknown Guid is stored as given; a known one keeps its stored object and only
            // copies the new values into it, so other entries that hold it as Parent still see the
            // update.
            if (!this.TryGetValue(obj.Guid, out IFileEx newObj))
            {
                this.TryAdd(obj.Guid, obj);
                return;
            }

            var newObjEx = (FileEx)newObj;
            newObjEx.CompanyId = obj.CompanyId;
            newObjEx.VehicleId = obj.VehicleId;
            newObjEx.Type = obj.Type;
            newObjEx.ToNr = obj.ToNr;
            newObjEx.TaNr = obj.TaNr;
            newObjEx.Length = obj.Length;
            newObjEx.StationId = obj.StationId;
            newObjEx.FileName = obj.FileName;
            newObjEx.Checksum = obj.Checksum;
            newObjEx.Transmitted = obj.Transmitted;
            newObjEx.CreationTimestamp = obj.CreationTimestamp;
            newObjEx.LastChangeTimestamp = obj.LastChangeTimestamp;
            newObjEx.MessageGuid = obj.MessageGuid;
            newObjEx.ExternalUrl = obj.ExternalUrl;
            newObjEx.DocumentCategoryId = obj.DocumentCategoryId;
        }

        public override IFileEx Create()
        {
            return new FileEx();
        }

        public override Task SaveAsync()
        {
            // Entries without a FileName keep their old RelativeName; for example,
            // "/cache/docs/a.pdf" under "/cache" becomes "docs/a.pdf", and a path outside the
            // cache gets "../" segments.
            foreach (var file in this.Values.OfType<FileEx>().Where(f => f.FileName != null))
            {
                file.RelativeName = Path.GetRelativePath(this.cacheDir, file.FileName);
            }

            return base.SaveAsync();
        }

        /// <summary>
        /// Returns true when the entry is to be removed: entries marked for deletion stay whatever
        /// is on disk, a missing or empty file removes its entry, a file whose info cannot be read
        /// removes it, and otherwise Length is refreshed from the disk.
        /// </summary>
        private static bool CheckDelete(IFileEx file)
        {
            if (file.Transmitted == Pelbevio.InTouch.InTouchService.Contracts.TransmissionStatus.MarkedDelete)
            {
                log.Debug($"LocalFileContainer file {file.FileName} MarkedDelete");
                return false;
            }

            if (!File.Exists(file.FileName))
            {
                log.Error($"LocalFileContainer file {file.FileName} {file.Transmitted} not exist");

                // File should exist, because of this file should be deleted
                return true;
            }

            try
            {
                var info = new FileInfo(file.FileName);
                if (info.Length == 0)
                {
                    return true;
                }

                file.Length = (int)info.Length;
                log.Debug($"LocalFileContainer file {file.FileName} {file.Transmitted} {info.Length} OK");
                return false;
            }
            catch (Exception ex)
            {
                log.Error("LocalFileContainer file info", ex);
                return true;
            }
        }
    }
}
