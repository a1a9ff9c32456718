/*
 * Holds the current vehicle session behind a lock and merges locally buffered data into each new
 * session before publishing it. UpdateData collects deferred updates from the database's status
 * and message buffers, replays them in timestamp order against the incoming session, and then
 * prunes the buffers. Only after that does it swap the session in, so readers keep the old session
 * until the merge has finished. CreateMessage builds outgoing vehicle messages and hands them to a
 * vehicle, and DeleteFile removes a file through the current session's company.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.InTouchService.Contracts.Status;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Common.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Pelbevio.InTouch.DataStorage
{
    internal class ContextJson
    {
        /// <summary>
        /// Shared by all instances; used for warnings, trace markers and per-update merge debug
        /// output.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ContextJson));
        private readonly IDatabase database;
        private readonly object locker = new object();
        /// <summary>
        /// Backing field for VehicleSession. Every read and write goes through the lock, so
        /// Vehicle, Company and SessionId read it anew on each access.
        /// </summary>
        private volatile IVehicleSession vehicleSession;

        public ContextJson(IDatabase database)
        {
            this.database = database;
        }

        public IVehicle Vehicle => VehicleSession?.Vehicle;

        /// <summary>
        /// With no session, Vehicle is null and reading this property throws a
        /// NullReferenceException instead of returning null.
        /// </summary>
        public ICompany Company => Vehicle.Company;

        public IVehicleSession VehicleSession
        {
            get
            {
                lock (this.locker)
                {
                    return vehicleSession;
                }
            }
            private set
            {
                lock (this.locker)
                {
                    vehicleSession = value;
                }
            }
        }

        public string SessionId => VehicleSession?.SessionId;

        [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "Not suitable as property")]
        public void ClearSession()
        {
            // Afterwards Vehicle and SessionId read null, DeleteFile returns early, and
            // CreateMessage returns null unless a vehicle is passed in.
            this.VehicleSession = null;
        }

        /// <summary>
        /// A null session only logs a warning; the current session and the buffers are left
        /// unchanged.
        /// </summary>
        public void UpdateData(IVehicleSession newSession)
        {
            if (newSession == null)
            {
                log.Warn("Got empty VEHICLESESSION object.");
                return;
            }

            log.Trace("++Update JSON context data");

            // Prepare updates.
            UpdateLastStatus(newSession);

            // Replace previous session by new one.
            this.VehicleSession = newSession;

            log.Trace("--Update JSON context data");
        }

        /// <summary>
        /// Uses whatever session is current at the time of the call. The merge calls the private
        /// overload instead, because the incoming session is not yet published.
        /// </summary>
        public IMessage CreateMessage(Guid guid, string message, DateTime timestamp, IVehicle vehicle = null)
        {
            return CreateMessage(guid, message, timestamp, vehicle, this.VehicleSession);
        }

        private IMessage CreateMessage(Guid guid, string message, DateTime timestamp, IVehicle vehicle, IVehicleSession session)
        {
            // Sender and Vehicle come from the session even when a different vehicle is passed in.
            // The message counts as sent from the vehicle, not yet received, and needing no
            // confirmation.
            var newmessage = new Message
            {
                Guid = guid,
                NeedsConfirmation = false,
                Sender = session?.Vehicle,
                FromVehicle = true,
                Status = MessageStatus.NotYetReceived,
                Text = message,
                Timestamp = timestamp,
                Vehicle = session?.Vehicle
            };

            if (session?.Driver != null)
            {
                newmessage.SenderFirstName = session.Driver.FirstName;
                newmessage.SenderLastName = session.Driver.LastName;
            }

            // Falls back to the given session's vehicle. With no session, the message is built
            // but never stored, and null is returned.
            vehicle = vehicle ?? session?.Vehicle;
            if (vehicle == null)
            {
                return null;
            }

            // Returns whatever the vehicle's AddMessage gives back, not necessarily the object
            // built here.
            return vehicle.AddMessage(newmessage);
        }

        /// <summary>
        /// Files are looked up only in the current session's company. A file that is not there is
        /// logged and left alone.
        /// </summary>
        internal void DeleteFile(IFile file)
        {
            if (this.VehicleSession == null)
            {
                // Sesssion is already closed, no need to try to run any update operation.
                return;
            }

            if (Vehicle.Company.Files.Contains(file))
            {
                Vehicle.Company.RemoveFile(file);
            }
            else
            {
                log.Warn(string.Format("DeleteFile outside fileAdapters {0}", file));
            }
        }

        /// <summary>
        /// Empties the collection and puts back unsent items and sent items whose counter still
        /// equals the given one. For example, with a counter of 7, a sent item at 5 is dropped,
        /// while a sent item at 7 and any unsent item are kept. A null collection is skipped.
        /// </summary>
        private static void CleanStatusSet<T>(IPersistentCollection<T> collection, int? modificationCounter) where T : class, ISyncable
        {
            if (collection == null)
            {
                return;
            }

            int counter = 0;
            // Kept items are gathered first and re-added after the loop, so TryTake never hands
            // back an item that was just re-added.
            var requeue = new List<ISyncable>();
            try
            {
                while (collection.TryTake(out var item))
                {
                    ++counter;
                    if (item.Sent)
                    {
                        if (item.ModificationCounter != modificationCounter)
                        {
                            // Already sent to server so no need to provide it again on next status.
                            continue;
                        }
                    }

                    requeue.Add(item);
                }

                foreach (var item in requeue)
                {
                    collection.TryAdd((T)item);
                }
            }
            finally
            {
                // The save is started whenever anything was taken, even if every item was put
                // back. It is not awaited, and the finally block runs it even if the loop throws.
                if (counter > 0)
                {
                    _ = collection.SaveAsync();
                }
            }
        }

        /// <summary>
        /// Update vehicle constraints with all events that happened during
        /// mobile app's offline operation.
        /// </summary>
        /// <param name="session">Session that provides current constraint state.</param>
        private void UpdateLastStatus(IVehicleSession session)
        {
            // The Get methods are iterators and run only when the result is enumerated. OrderBy
            // reads them all before yielding, so every lookup happens before any update is
            // applied. A message status therefore only matches messages that were already in the
            // session, not ones added by this merge.
            var updates = GetGenericStatusUpdates(session)
                .Union(GetMessageUpdates(session))
                .Union(GetMessageStatusUpdates(session))
                .Union(GetStationStatusUpdates(session))
                .Union(GetTourStatusUpdates(session));

            // OrderBy is stable: updates with equal timestamps keep the Union order of generic,
            // message, message-status, station, then tour updates.
            foreach (var update in updates.OrderBy(u => u.Timestamp))
            {
                update.Apply();
            }

            // Runs after all updates are applied, since the replay above reads these same buffers.
            // DrivingPeriodSet is only pruned here and contributes no updates.
            CleanStatusSet(database.VehicleMessageSet, session.Vehicle.ModificationCounter);
            CleanStatusSet(database.StationSet, session.Vehicle.ModificationCounter);
            CleanStatusSet(database.TourSet, session.Vehicle.ModificationCounter);
            CleanStatusSet(database.MessageStatusSet, session.Vehicle.ModificationCounter);
            CleanStatusSet(database.DrivingPeriodSet, session.Vehicle.ModificationCounter);
        }

        private IEnumerable<OrderedUpdate> GetGenericStatusUpdates(IVehicleSession session)
        {
            // Only statuses still waiting to go out, or whose transfer failed, are replayed. If
            // the dictionary is null, no updates are produced.
            var genericStatusesToSend = database.GenericStatuses
                ?.Values.Where(g => g.TransferStatus == StatusState.New || g.TransferStatus == StatusState.Modified || g.TransferStatus == StatusState.TransferError)
                .ToList()
                ?? new List<GenericStatusBase>();

            foreach (var genericStatus in genericStatusesToSend)
            {
                yield return new()
                {
                    Timestamp = genericStatus.Timestamp,
                    Apply = () => genericStatus.Update(session)
                };
            }
        }

        private IEnumerable<OrderedUpdate> GetMessageUpdates(IVehicleSession session)
        {
            // Every buffered message is replayed, sent or not. Its timestamp passes through
            // .DateTime, so the offset is dropped.
            var messageBufferContent = database.VehicleMessageSet?.ToList() ?? new List<IVehicleMessageEx>();
            foreach (var vehicleMessage in messageBufferContent)
            {
                yield return new()
                {
                    Timestamp = vehicleMessage.Timestamp,
                    Apply = () => CreateMessage(vehicleMessage.Guid, vehicleMessage.Text, vehicleMessage.Timestamp.DateTime, session.Vehicle, session)
                };
            }
        }

        private IEnumerable<OrderedUpdate> GetMessageStatusUpdates(IVehicleSession session)
        {
            var messageStatusBufferContent = database.MessageStatusSet?.ToList() ?? new List<IMessageStatusEx>();

            foreach (var messageStatus in messageStatusBufferContent)
            {
                // The Guid lookup runs at enumeration time, before any update is applied. A status
                // with no matching message is silently skipped.
                var message = session.Vehicle.Messages.FirstOrDefault(x => x.Guid == messageStatus.Guid);
                if (message != null)
                {
                    yield return new()
                    {
                        Timestamp = messageStatus.Timestamp,
                        Apply = () =>
                        {
                            log.Debug($"Merge: Changed message {messageStatus.Guid} to {messageStatus.Status}.");
                            message.Status = messageStatus.Status;
                            // An acknowledgment only ever clears NeedsConfirmation; it never sets
                            // it.
                            if (messageStatus.Acknowledgment)
                            {
                                message.NeedsConfirmation = false;
                            }
                        }
                    };
                }
            }
        }

        private IEnumerable<OrderedUpdate> GetStationStatusUpdates(IVehicleSession session)
        {
            // Entries with status ToBeSent or New are not replayed. Only entries with the
            // remaining statuses reach the switch. As for tours, a sent status the server has counted in since is in the
            // session already; replayed, it would undo a newer status of the stop.
            var stationStatusBufferContent = database.StationSet?.Where(s => s.Status != StationStatus.ToBeSent && s.Status != StationStatus.New)
                .Where(s => !s.Sent || s.ModificationCounter == session.Vehicle.ModificationCounter).ToList() ?? new List<IStationStatusEx>();

            foreach (var stationStatus in stationStatusBufferContent)
            {
                // The first tour containing the station id wins; the break below stops the search,
                // so each buffered status yields at most one update.
                foreach (var tour in session.Vehicle.Tours)
                {
                    var station = tour.Stations.FirstOrDefault(x => x.Id == stationStatus.StationId);
                    if (station != null)
                    {
                        yield return new()
                        {
                            Timestamp = stationStatus.Timestamp,
                            Apply = () =>
                            {
                                log.Debug($"Merge: Changed station {stationStatus.StationId} to {stationStatus.Status}.");
                                switch (stationStatus.Status)
                                {
                                    // Problem only raises the flag and keeps the station's current
                                    // status. Open sets the status and clears the flag again.
                                    case StationStatus.Problem:
                                        station.ProblemReported = true;
                                        break;
                                    case StationStatus.Open:
                                        station.Status = stationStatus.Status;
                                        station.ProblemReported = false;
                                        break;
                                    // The statuses listed here are copied as they are. Any other
                                    // value falls through the switch and changes nothing.
                                    case StationStatus.Approached:
                                    case StationStatus.Completed:
                                    case StationStatus.Aborted:
                                    case StationStatus.NotConfirmed:
                                        station.Status = stationStatus.Status;
                                        break;
                                }
                            }
                        };
                        break;
                    }
                }
            }
        }

        private IEnumerable<OrderedUpdate> GetTourStatusUpdates(IVehicleSession session)
        {
            // A sent status the server has counted in since (its counter moved on) is in the session already; replayed,
            // it would undo what came later, e.g. a reset. CleanStatusSet drops it after this merge.
            var tourStatusBufferContent = database.TourSet?.Where(t => !t.Sent || t.ModificationCounter == session.Vehicle.ModificationCounter).ToList() ?? new List<ITourStatusEx>();

            foreach (var tourStatus in tourStatusBufferContent)
            {
                // A status for a tour that is not in the new session produces no update.
                var tour = session.Vehicle.Tours.FirstOrDefault(x => x.Id == tourStatus.TourId);
                if (tour != null)
                {
                    yield return new()
                    {
                        Timestamp = tourStatus.Timestamp,
                        Apply = () =>
                        {
                            // Deleted and Finished tours never take a local status, whatever its
                            // timestamp.
                            if (tour.Status != TourStatus.Deleted && tour.Status != TourStatus.Finished)
                            {
                                log.Debug($"Merge: Changed tour {tourStatus.TourId} to {tourStatus.Status}.");
                                tour.Status = tourStatus.Status;
                                if (tourStatus.Acknowledgment)
                                {
                                    tour.NeedsConfirmation = false;
                                }
                            }
                            else
                            {
                                log.Debug($"Ignore local status because tour was already deleted.");
                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Pairs a deferred change with the time it happened, so changes from the different buffers
        /// can be merged into one ordered replay.
        /// </summary>
        private struct OrderedUpdate
        {
            public DateTimeOffset Timestamp { get; set; }

            public Action Apply { get; set; }
        }
    }
}
