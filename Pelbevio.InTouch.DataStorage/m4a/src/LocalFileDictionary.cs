/*
 * Keeps a persisted dictionary of file records keyed by Guid, stored through the base class in
 * "filecontainer.xml". At construction it loads the records and drops those whose file on disk is
 * missing, empty or unreadable, then saves if any were dropped. Records marked for deletion are
 * kept. AddElem adds a record or copies a record's fields onto the stored one with the same Guid.
 * Remove2 removes a record and deletes the file on disk only when no remaining record points to
 * that path.
 */
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Objects;

    public class LocalFileDictionary : LocalDictionary<IFileEx, Guid, FileEx>
    {
        internal LocalFileDictionary(SynchronizationContext synchronizationContext, string personalFolder)
            : base("filecontainer.xml", personalFolder, file => file.Guid, synchronizationContext, new GuidComparer())
        {
            // CheckDelete also updates Length on each record it keeps, so the sizes are current
            // before anything else reads them.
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

                // Saves only when something was dropped, rewriting the XML without those records.
                this.Save();
            }
        }

        /// <summary>
        /// A new Guid is simply added. For a known Guid the fields are copied onto the stored
        /// instance, so code already holding that instance sees the update.
        /// </summary>
        public override void AddElem(IFileEx obj)
        {
            LocalDictionary<IFileEx, Guid, FileEx>.log.DebugFormat("Add id = {0} path = {1}, type = {2} len = {3}", obj.Guid, obj.FileName, obj.Type, obj.Length);

            if (!this.TryGetValue(obj.Guid, out IFileEx newObj))
            {
                this.TryAdd(obj.Guid, obj);
                return;
            }

            // The stored record is cast to FileEx so its properties can be set.
            var newObjEx = (FileEx)newObj;
            newObjEx.Guid = obj.Guid;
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
        }

        public void Remove2(IFile file)
        {
            if (this.TryRemove(file.Guid, out IFileEx toRemove))
            {
                // Compares paths with a case-sensitive string comparison. If two records name the
                // same path, removing the first keeps the file and removing the second deletes it.
                // A failed delete is only logged.
                if (!this.Values.Any(f => f.FileName.Equals(file.FileName)))
                {
                    try
                    {
                        File.Delete(file.FileName);
                    }
                    catch (Exception)
                    {
                        log.ErrorFormat(file.FileName);
                    }
                }
            }
        }

        public override IFileEx Create()
        {
            return new FileEx();
        }

        /// <summary>
        /// Returns true when the record should be dropped at load time.
        /// </summary>
        private bool CheckDelete(IFileEx file)
        {
            // A record marked for deletion is kept whether or not its file still exists.
            if (file.Transmitted == Pelbevio.InTouch.InTouchService.Contracts.TransmissionStatus.MarkedDelete)
            {
                log.DebugFormat("LocalFileContainer file {0} MarkedDelete", file.FileName);
                return false;
            }

            if (!File.Exists(file.FileName))
            {
                log.ErrorFormat("LocalFileContainer file {0} {1} not exist", file.FileName, file.Transmitted);

                // File should exist, because of this file should be deleted
                return true;
            }

            try
            {
                var info = new FileInfo(file.FileName);
                // A zero-length file counts as unusable, and its record is dropped.
                if (info.Length == 0)
                {
                    return true;
                }

                // The length is cast to int.
                file.Length = (int)info.Length;
                log.DebugFormat("LocalFileContainer file {0} {1} {2} OK", file.FileName, file.Transmitted, info.Length);
                return false;
            }
            catch (Exception ex)
            {
                log.Error("LocalFileContainer file info", ex);
                return true;
            }
        }

        /// <summary>
        /// Compares and hashes a Guid exactly as Guid itself does.
        /// </summary>
        private class GuidComparer : IEqualityComparer<Guid>
        {
            public bool Equals(Guid x, Guid y)
            {
                return x.Equals(y);
            }

            public int GetHashCode(Guid obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
