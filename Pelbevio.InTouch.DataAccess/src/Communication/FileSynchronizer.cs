/*
 * Reconciles the device's persisted file records with the file list carried by the vehicle
 * session's company, then hands the rebuilt list back to the session and saves the records.
 * SynchroniseFilesAsync runs the steps in a fixed order. CheckFiles first repairs or deletes
 * transmitted records whose content is missing and trims surplus log files. CheckLocalFilesAsync
 * then judges each local record against its server entry by Guid. CheckSessionFilesAsync walks the
 * server list, creating download records or pulling changes into matched ones. The session's file
 * list is shared mutable state that both checks add to and remove from, and the static helpers
 * group files by type and status.
 */
namespace Pelbevio.InTouch.DataAccess.Communication
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.InTouchService.Contracts;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.InTouchService.Contracts.Objects;
    using Pelbevio.Mobile.Common;

    /// <summary>
    /// The only instance state is the storage; the file lists and dictionaries are passed in on
    /// each call, so one instance can serve several syncs.
    /// </summary>
    public class FileSynchronizer
    {
        /// <summary>
        /// Used for all content deletions below; downloaded-type records missing from the server
        /// are additionally dropped from the dictionary directly.
        /// </summary>
        private readonly IFileStorage fileStorage;
        private static readonly Pelbevio.Mobile.Contracts.Logger.ILog log = Pelbevio.Mobile.Common.Logger.LogManager.GetLogger(typeof(FileSynchronizer));

        public FileSynchronizer(IFileStorage fileStorage)
        {
            this.fileStorage = fileStorage;
        }

        /// <summary>
        /// A null session returns before anything is checked or saved. If either check throws,
        /// UpdateFiles, the SessionId stamping and SaveAsync are all skipped for this call.
        /// </summary>
        public async Task SynchroniseFilesAsync(IVehicleSession session, IPersistentDictionary<IFileEx, Guid> localFiles)
        {
            // if vehicle session is null (not logged in) prepare nothing
            if (session == null)
            {
                return;
            }

            this.CheckFiles(localFiles);

            // The `as` cast reuses the company's own list when it already is an IList, so the
            // checks mutate it in place; otherwise they work on a copy that UpdateFiles hands
            // back.
            IList<IFile> sessionFiles = session.Vehicle.Company.Files as IList<IFile> ?? session.Vehicle.Company.Files.ToList();

            // sync local with server
            await this.CheckLocalFilesAsync(session, sessionFiles, localFiles);

            // sync server with local
            await this.CheckSessionFilesAsync(sessionFiles, localFiles);

            // update session
            session.Vehicle.Company.UpdateFiles(sessionFiles);
            // Only blank SessionIds are filled, so records created in this pass (such as new
            // download records) get the current session while existing ids are kept.
            foreach (var file in localFiles.Values.Where(f => string.IsNullOrWhiteSpace(f.SessionId)))
            {
                file.SessionId = session.SessionId;
            }

            await localFiles.SaveAsync();
        }

        /// <summary>
        /// Each server entry is taken out of the list and replaced either by its matching local
        /// record object or by a newly created download record; unmatched entries of any other kind
        /// are left out. The loop runs over a ToList snapshot because the body removes from and
        /// adds to sessionFiles.
        /// </summary>
        internal async Task CheckSessionFilesAsync(IList<IFile> sessionFiles, IPersistentDictionary<IFileEx, Guid> localFiles)
        {
            foreach (var sessionFile in sessionFiles.ToList())
            {
                if (sessionFile.Type != FileType.Logfile || sessionFile.Transmitted != TransmissionStatus.Transmitted)
                {
                    log.Debug(string.Format("SynchroniseFiles [2] serverFile {0}", sessionFile));
                }

                // remove server file from list - will be added again during local files checking
                sessionFiles.Remove(sessionFile);

                var type = sessionFile.Type;
                // A match is by Guid in the persisted dictionary, which also holds any records
                // that CheckLocalFilesAsync has just added to sessionFiles.
                if (!localFiles.TryGetValue(sessionFile.Guid, out IFileEx localFile))
                {
                    // Only server files already marked Transmitted can become downloads; every
                    // other unmatched entry falls through to the switch below, which only logs.
                    if (sessionFile.Transmitted == TransmissionStatus.Transmitted)
                    {
                        switch (type)
                        {
                            // if they are neat to download
                            case FileType.Logo:
                            case FileType.Map:
                            case FileType.DownloadedPriceTicketPDF:
                            case FileType.AccountLogo:
                            case FileType.MessageAttachment:
                            case FileType.ClientDependency:
                                {
                                    log.Debug(string.Format("SynchroniseFiles file to download found {0}", sessionFile));
                                    var file = localFiles.Create();
                                    await file.CloneAsync(sessionFile, true);
                                    file.Transmitted = TransmissionStatus.ToDownload;
                                    file.Length = 0;
                                    // DateTime.MinValue counts as "no timestamp", so the new
                                    // record gets the current UTC time instead.
                                    file.LastChangeTimestamp = sessionFile.LastChangeTimestamp > DateTime.MinValue ? sessionFile.LastChangeTimestamp : DateTime.UtcNow;
                                    // Adding to the dictionary makes SaveAsync persist the record,
                                    // and adding to the list puts it back into the session.
                                    localFiles.AddElem(file);
                                    sessionFiles.Add(file);
                                }

                                // Skips the ignore switch, since the file has been taken over as a
                                // download.
                                continue;
                        }
                    }

                    // Unmatched log and crash files are dropped from the list silently; other
                    // types are logged as ignored. Neither kind is re-added.
                    switch (type)
                    {
                        // ignore my files
                        case FileType.Logfile:
                        case FileType.CrashFile:
                            break;
                        default:
                            {
                                log.Debug(string.Format("SynchroniseFiles incoming file ignored {0}", sessionFile));
                                break;
                            }
                    }
                }
                else
                {
                    // we take back file in the list, as they are added again during local file checking, so here we only need to apply back new values
                    sessionFiles.Add(localFile);

                    // A blank server URL never clears a local one; only a non-blank, different
                    // value overwrites it.
                    if (!string.IsNullOrWhiteSpace(sessionFile.ExternalUrl) && localFile.ExternalUrl != sessionFile.ExternalUrl)
                    {
                        localFile.ExternalUrl = sessionFile.ExternalUrl;
                    }

                    if (localFile.Checksum != sessionFile.Checksum)
                    {
                        localFile.Checksum = sessionFile.Checksum;
                        localFile.Transmitted = TransmissionStatus.ToDownload;

                        localFile.FileName = sessionFile.FileName;
                        log.Debug(string.Format("SynchroniseFiles checksum update {0}", localFile));
                    }
                }
            }
        }

        /// <summary>
        /// Walks a ToArray snapshot of the local records because the downloaded-file branch removes
        /// entries from the dictionary mid-loop. Matched records adjust their status with the
        /// server entry, while unmatched ones are re-listed, resent, aged out or deleted depending
        /// on type and status.
        /// </summary>
        internal async Task CheckLocalFilesAsync(IVehicleSession session, IList<IFile> sessionFiles, IPersistentDictionary<IFileEx, Guid> localFiles)
        {
            // The age cutoffs are computed once per pass, so every record in the pass is compared
            // with the same two thresholds.
            DateTime fourHours = DateTime.UtcNow.AddHours(-4);
            DateTime month = DateTime.UtcNow.AddMonths(-1);
            // Tour numbers and message Guids still present on the session decide below whether a
            // transmitted tour file or attachment has lost its owner.
            var carloTours = session.Vehicle.Tours.Select(t => t.CarloTourNr).ToArray();
            var carloMessages = session.Vehicle.Messages.Select(t => t.Guid).ToList();

            foreach (var localFile in localFiles.Values.ToArray())
            {
                var type = localFile.Type;
                var serverFile = sessionFiles.FirstOrDefault(x => x.Guid == localFile.Guid);

                if (!IsLogOrCrashFile(localFile) || localFile.Transmitted != TransmissionStatus.Transmitted)
                {
                    log.Debug(string.Format("LocalFile {0}", localFile));
                }

                // file exits at server
                if (serverFile != null)
                {
                    if (!IsLogOrCrashFile(serverFile) || serverFile.Transmitted != TransmissionStatus.Transmitted)
                    {
                        log.Debug(string.Format("ServerFile {0}", serverFile));
                    }

                    // In every matched case the server entry takes the local name and timestamp
                    // before any status decision.
                    serverFile.FileName = localFile.FileName;
                    serverFile.LastChangeTimestamp = localFile.LastChangeTimestamp;

                    // A locally Removed file is dropped from the session list, but its local
                    // record and content stay.
                    if (localFile.Transmitted == TransmissionStatus.Removed)
                    {
                        sessionFiles.Remove(serverFile);
                    }
                    else if (localFile.Transmitted == TransmissionStatus.Transmitted &&
                        serverFile.Transmitted != TransmissionStatus.Transmitted &&
                        serverFile.Transmitted != TransmissionStatus.ToDownload &&
                        serverFile.Transmitted != TransmissionStatus.Removed &&
                        serverFile.Transmitted != TransmissionStatus.ToDelete)
                    {
                        // if the server is waiting
                        UpdateFile(serverFile, localFile, string.IsNullOrWhiteSpace(localFile.ExternalUrl) ? TransmissionStatus.ToUpload : TransmissionStatus.ToConfirmationUpload);
                    }
                    else
                    {
                        // if it is waiting for confirmation or paused
                        if (IsWaitingForConfirmation(localFile) || localFile.Transmitted == TransmissionStatus.Paused)
                        {
                            // While the server hasn't confirmed, a pending record is sent again
                            // once it is older than four hours or has no ExternalUrl. Example:
                            // ToConfirmationUpload changed five hours ago becomes ToUpload. Either
                            // way the continue skips the checks below.
                            if (serverFile.Transmitted != TransmissionStatus.Transmitted)
                            {
                                if (localFile.LastChangeTimestamp < fourHours || string.IsNullOrWhiteSpace(localFile.ExternalUrl))
                                {
                                    log.Debug(string.Format("SEND AGAIN {0}", localFile));
                                    localFile.Transmitted = TransmissionStatus.ToUpload;
                                }

                                continue;
                            }
                        }

                        // Reached with a pending or paused record only when the server says
                        // Transmitted, and then both sides are marked Transmitted.
                        if (IsWaitingForConfirmation(localFile) || IsToUploadOrPaused(localFile))
                        {
                            if (serverFile.Transmitted == TransmissionStatus.Transmitted)
                            {
                                UpdateFile(serverFile, localFile, TransmissionStatus.Transmitted);
                                continue;
                            }
                        }

                        // outgoing Process local changes
                        if (serverFile.Transmitted == TransmissionStatus.Removed || serverFile.Transmitted == TransmissionStatus.ToDelete)
                        {
                            // A server-side removal deletes the local content, but the server
                            // entry stays in the list.
                            await this.fileStorage.RemoveFileAsync(localFile);
                        }
                        else if (serverFile.Transmitted == TransmissionStatus.Transmitted && localFile.Transmitted == TransmissionStatus.ToDownload)
                        {
                            // Keeps the server entry in step with a local record that is still
                            // waiting to be downloaded.
                            serverFile.Transmitted = TransmissionStatus.ToDownload;
                        }
                    }
                }
                else
                {
                    log.Debug("ServerFile NOT FOUND");

                    // A pending or paused record unknown to the server is deleted after a month. A
                    // non-log record older than four hours is resent and re-listed. One with an
                    // ExternalUrl is re-listed while it waits. Otherwise it is left out of the
                    // list.
                    if (IsWaitingForConfirmation(localFile) || localFile.Transmitted == TransmissionStatus.Paused)
                    {
                        if (localFile.LastChangeTimestamp < month)
                        {
                            log.Debug(string.Format("TO REMOVE {0}", localFile));
                            await this.fileStorage.RemoveFileAsync(localFile);
                        }
                        else if (!IsLogOrCrashFile(localFile) && localFile.LastChangeTimestamp < fourHours)
                        {
                            log.Debug(string.Format("SEND AGAIN {0}", localFile));
                            // The timestamp is put back after the status change, whatever the
                            // setter does, so the record keeps its age.
                            var tsp = localFile.LastChangeTimestamp;
                            localFile.Transmitted = TransmissionStatus.ToUpload;
                            localFile.LastChangeTimestamp = tsp;
                            sessionFiles.Add(localFile);
                        }
                        else if (!string.IsNullOrWhiteSpace(localFile.ExternalUrl))
                        {
                            log.Debug(string.Format("WAITING TO CONFIRM {0}", localFile));
                            sessionFiles.Add(localFile);
                        }
                    }
                    else if (IsTourOrMessageFile(localFile))
                    {
                        // Removal takes two passes: a Removed record older than four hours becomes
                        // ToDelete here and is deleted by the branch below on a later pass.
                        // Neither state is re-listed.
                        if (localFile.Transmitted == TransmissionStatus.Removed)
                        {
                            if (localFile.LastChangeTimestamp < fourHours)
                            {
                                log.Debug(string.Format("TO REMOVE {0}", localFile));
                                localFile.Transmitted = TransmissionStatus.ToDelete;
                            }
                            else
                            {
                                log.Debug(string.Format("WAITING TO REMOVE - old pictures or signature {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName));
                            }
                        }
                        else if (localFile.Transmitted == TransmissionStatus.ToDelete)
                        {
                            log.Debug(string.Format("TO REMOVE - deleted {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName));
                            await this.fileStorage.RemoveFileAsync(localFile);
                        }
                        else
                        {
                            // remove if tour not found
                            if (type != FileType.MessageAttachment)
                            {
                                // A Transmitted non-attachment file whose ToNr is no longer among
                                // the session's tours is deleted. A file with no ToNr skips this
                                // check.
                                if (localFile.ToNr.HasValue && localFile.Transmitted == TransmissionStatus.Transmitted)
                                {
                                    if (!carloTours.Contains(localFile.ToNr.Value))
                                    {
                                        log.Debug(string.Format("TO REMOVE - old pictures or signature {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName));
                                        await this.fileStorage.RemoveFileAsync(localFile);
                                        continue;
                                    }
                                }
                            }

                            if (type == FileType.MessageAttachment)
                            {
                                // The same rule applies to attachments, keyed by MessageGuid
                                // against the session's messages.
                                if (localFile.MessageGuid.HasValue && localFile.Transmitted == TransmissionStatus.Transmitted)
                                {
                                    if (!carloMessages.Contains(localFile.MessageGuid.Value))
                                    {
                                        log.Debug(string.Format("TO REMOVE - old message attachments {0} {1} {2}", localFile.ToNr, localFile.Transmitted, localFile.FileName));
                                        await this.fileStorage.RemoveFileAsync(localFile);
                                        continue;
                                    }
                                }
                            }

                            // Whatever remains is deleted after a month, re-listed while Uploaded,
                            // and otherwise set to ToUpload. Example: a Transmitted ClaimPicture
                            // ten days old whose tour still exists but isn't on the server is
                            // uploaded again.
                            if (localFile.LastChangeTimestamp < month)
                            {
                                log.Debug(string.Format("TO REMOVE {0}", localFile));
                                await this.fileStorage.RemoveFileAsync(localFile);
                            }
                            else if (localFile.Transmitted == TransmissionStatus.Uploaded)
                            {
                                log.Debug(string.Format("WAITING TO CONFIRM {0}", localFile));
                                sessionFiles.Add(localFile);
                            }
                            else
                            {
                                log.Debug("TO NEW");
                                localFile.Transmitted = TransmissionStatus.ToUpload;
                                sessionFiles.Add(localFile);
                            }
                        }
                    }
                    else if (IsDownloadedFile(localFile))
                    {
                        // Only ClientDependency content is deleted through storage; for the other
                        // downloaded types the record alone is dropped from the dictionary.
                        log.Debug(string.Format("TO REMOVE - {0} {1}", type, localFile.FileName));
                        if (type == FileType.ClientDependency)
                        {
                            await this.fileStorage.RemoveFileAsync(localFile);
                        }

                        localFiles.Remove(localFile.Guid);
                    }
                    else if (IsLogOrCrashFile(localFile) && localFile.Transmitted == TransmissionStatus.Transmitted)
                    {
                        log.Debug(string.Format("TO REMOVE - old logfiles or crashfiles {0}", localFile));
                        await this.fileStorage.RemoveFileAsync(localFile);
                    }
                }
            }
        }

        /// <summary>
        /// Runs before any comparison so that later steps see repaired statuses. Transmitted
        /// records whose Exists() is false are either reset for download or deleted by type, and
        /// other types only get the warning. Then log and crash files are trimmed when there are
        /// too many records.
        /// </summary>
        internal void CheckFiles(IPersistentDictionary<IFileEx, Guid> localFiles)
        {
            // check if any file exist
            var transmitedWithoutFile = localFiles.Values.Where(f => f.Transmitted == TransmissionStatus.Transmitted && !f.Exists()).ToList();
            foreach (var ct1 in transmitedWithoutFile)
            {
                log.Warn(string.Format("CheckFileCount synced file not found {0}", ct1));
                switch (ct1.Type)
                {
                    case FileType.Logo:
                    case FileType.Map:
                    case FileType.DownloadedPriceTicketPDF:
                    case FileType.AccountLogo:
                    case FileType.ClientDependency:
                        {
                            ct1.Transmitted = TransmissionStatus.ToDownload;
                            ct1.Length = 0;
                        }

                        break;
                    // Every IsTourOrMessageFile type plus Logfile, CrashFile and MetroMapChange;
                    // missing content for these is deleted through storage rather than fetched
                    // again.
                    case FileType.ClaimPicture:
                    case FileType.GroundCondition:
                    case FileType.Logfile:
                    case FileType.CrashFile:
                    case FileType.ReimbursementClaim:
                    case FileType.MetroMapChange:
                    case FileType.ReimbursementSignature:
                    case FileType.MessageAttachment:
                    case FileType.ClientRoute:
                    case FileType.RouteToDelete:
                    case FileType.VehicleTid:
                        {
                            this.fileStorage.RemoveFileAsync(ct1);
                        }

                        break;
                }
            }

            // check file count
            if (localFiles.Count > 100)
            {
                // Only log and crash files are removed, at most Count − 100 of them, first by
                // ascending FileName. Example: 130 records with 12 logs removes all 12 and leaves
                // 118. Exceptions here are logged and not rethrown, so the sync goes on.
                try
                {
                    log.Warn(string.Format("SynchroniseFiles too many files {0}", localFiles.Count));
                    int fileToRemoveCt = Math.Max(localFiles.Count - 100, 0);
                    foreach (var ct1 in localFiles.Values.Where(f => f.Type == FileType.Logfile || f.Type == FileType.CrashFile).OrderBy(f => f.FileName).Take(fileToRemoveCt).ToList())
                    {
                        log.Debug(string.Format("SynchroniseFiles logfile removed: {0}", ct1));
                        this.fileStorage.RemoveFileAsync(ct1);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Sets the same status on both sides so the session and the persisted record agree.
        /// </summary>
        internal static void UpdateFile(IFile sessionFile, IFileEx localFile, TransmissionStatus newStatus)
        {
            sessionFile.Transmitted = newStatus;
            localFile.Transmitted = newStatus;
        }

        /// <summary>
        /// Logfile or CrashFile only, whatever the status.
        /// </summary>
        internal static bool IsLogOrCrashFile(IFile file)
        {
            return file.Type == FileType.Logfile || file.Type == FileType.CrashFile;
        }

        /// <summary>
        /// True only for ToConfirmationUpload, not for Uploaded.
        /// </summary>
        internal static bool IsWaitingForConfirmation(IFile file)
        {
            return file.Transmitted == TransmissionStatus.ToConfirmationUpload;
        }

        /// <summary>
        /// Used only after the waiting branch, so with ToUpload it catches records the server
        /// already lists as Transmitted.
        /// </summary>
        internal static bool IsToUploadOrPaused(IFile file)
        {
            return file.Transmitted == TransmissionStatus.ToUpload || file.Transmitted == TransmissionStatus.Paused;
        }

        /// <summary>
        /// The same set as CheckFiles' re-download case; MessageAttachment can be downloaded but is
        /// classed as a tour or message file instead.
        /// </summary>
        internal static bool IsDownloadedFile(IFile file)
        {
            return file.Type == FileType.ClientDependency || file.Type == FileType.Logo || file.Type == FileType.Map || file.Type == FileType.DownloadedPriceTicketPDF || file.Type == FileType.AccountLogo;
        }

        /// <summary>
        /// Checked before IsDownloadedFile in the not-found chain. MetroMapChange is in neither
        /// set, so an unmatched one that isn't pending or paused is left untouched.
        /// </summary>
        internal static bool IsTourOrMessageFile(IFile file)
        {
            return file.Type == FileType.ClaimPicture
                || file.Type == FileType.VehicleTid
                || file.Type == FileType.GroundCondition
                || file.Type == FileType.ReimbursementClaim
                || file.Type == FileType.ReimbursementSignature
                || file.Type == FileType.MessageAttachment
                || file.Type == FileType.RouteToDelete
                || file.Type == FileType.ClientRoute;
        }
    }
}
