/*
 * Holds the current vehicle session and exposes its vehicle, company and session id, each derived
 * from that session on every access. UpdateData first replays locally recorded state from the
 * database onto the incoming session (outgoing messages, then station, tour and message statuses)
 * and only then makes that session current; ClearSession drops it. GetAdapter, CreateMessage and
 * DeleteFile act on the vehicle and company of whichever session is current when they are called.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess.Objects;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

using System;
using System.Linq;

namespace Pelbevio.InTouch.DataStorage
{
    internal class ContextJson
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ContextJson));
        private IVehicleSession currentSession;
        public IVehicle Vehicle => VehicleSession?.Vehicle;
        /// <summary>
        /// Unlike the neighbouring accessors this has no null check, so it needs a current session.
        /// </summary>
        public ICompany Company => Vehicle.Company;
        public IVehicleSession VehicleSession => currentSession;
        public string SessionId => currentSession?.SessionId;

        public void ClearSession()
        {
            currentSession = null;
        }

        /// <summary>
        /// A null session is ignored with a warning, and the previous session stays current.
        /// </summary>
        public void UpdateData(IVehicleSession newSession, IDatabase database)
        {
            if (newSession == null)
            {
                log.Warn("Got empty VEHICLESESSION object.");
                return;
            }

            log.Debug("++UpdateData");
            UpdateLastStatus(newSession, database); //Apply last status changes before set new session
            //Sets the new session to cache. This session is used in all query methods.
            currentSession = newSession;
            log.Debug("--UpdateData");
        }
        /// <summary>
        /// Only IFile, searched in the company's files, and IMessage, searched in the vehicle's
        /// messages, are supported. Any other type is logged and gives null, as does a guid with no
        /// match.
        /// </summary>
        public T GetAdapter<T>(Guid id) where T : class
        {
            object result = null;

            if (typeof(T) == typeof(IFile))
            {
                result = Vehicle.Company.Files.FirstOrDefault(x => x.Guid == id);
            }
            else if (typeof(T) == typeof(IMessage))
            {
                result = Vehicle.Messages.FirstOrDefault(x => x.Guid == id);
            }
            else
            {
                log.ErrorFormat("GetAdapterByGuid unknown type {0}", typeof(T));
            }

            return result as T;
        }

        /// <summary>
        /// Builds an outgoing, unconfirmed message from the current vehicle and fills the sender
        /// name from the session's driver when there is one. Without a session the message is still
        /// returned but is not added to any vehicle.
        /// </summary>
        public IMessage CreateMessage(Guid guid, string message, DateTime timestamp)
        {
            var newMessage = new Message
            {
                Guid = guid,
                NeedsConfirmation = false,
                Sender = Vehicle,
                FromVehicle = true,
                Status = MessageStatus.Send,
                Text = message,
                Timestamp = timestamp,
                Vehicle = Vehicle
            };

            if (VehicleSession?.Driver != null)
            {
                newMessage.SenderFirstName = VehicleSession.Driver.FirstName;
                newMessage.SenderLastName = VehicleSession.Driver.LastName;
            }

            Vehicle?.AddMessage(newMessage);

            return newMessage;
        }

        /// <summary>
        /// Does nothing without a session; a file missing from the company's file list is only
        /// logged.
        /// </summary>
        internal void DeleteFile(IFile file)
        {
            if (currentSession == null)
            {
                return;
            }

            if (Vehicle.Company.Files.Contains(file))
            {
                Vehicle.Company.RemoveFile(file);
            }
            else
            {
                log.WarnFormat("DeleteFile outside fileAdapters {0}", file);
            }
        }

        /// <summary>
        /// Records are replayed in timestamp order, so a later record overwrites an earlier one for
        /// the same station, tour or message. Records whose id matches nothing in the session are
        /// skipped without a log entry.
        /// </summary>
        private void UpdateLastStatus(IVehicleSession session, IDatabase database)
        {
            //Update the last status from the database
            var vehicleMessageSet = database.VehicleMessageSet;
            if (vehicleMessageSet != null)
            {
                foreach (var nm in vehicleMessageSet)
                {
                    // Each stored message is recreated with its own guid, text and timestamp.
                    CreateMessage(nm.Guid, nm.Text, nm.Timestamp.DateTime);
                }
            }

            // Service-break and unknown records are left out of the station merge entirely.
            foreach (var stationStatus in database.StationSet.Where(s => s.Status != StationStatus.ServiceBreak && s.Status != StationStatus.Unknown).OrderBy(s => s.Timestamp).ToList())
            {
                foreach (var tour in session.Vehicle.Tours)
                {
                    var station = tour.Stations.FirstOrDefault(x => x.Id == stationStatus.StationId);

                    if (station != null)
                    {
                        log.DebugFormat("Merge: Changed station {0} to {1}.", stationStatus.StationId, stationStatus.Status);

                        station.Wab1 = stationStatus.Wab1;
                        station.Wab2 = stationStatus.Wab2;
                        station.Weight = stationStatus.Weight;

                        // Wab values and weight are already copied for every kept record. Problem
                        // only raises the problem flag and keeps the station's status. NotDone
                        // sets the status and clears the flag. The four progress statuses set the
                        // status alone.
                        switch (stationStatus.Status)
                        {
                            case StationStatus.Problem:
                                station.ProblemReported = true;
                                break;

                            case StationStatus.NotDone:
                                station.Status = stationStatus.Status;
                                station.ProblemReported = false;
                                break;

                            case StationStatus.Arrival:
                            case StationStatus.Partial:
                            case StationStatus.Confirmed:
                            case StationStatus.Done:
                                station.Status = stationStatus.Status;
                                break;
                        }

                        // The search stops at the first tour holding the station id, so a station
                        // listed in several tours is updated only in the first.
                        break;
                    }
                }
            }

            foreach (var tourStatus in database.TourSet.OrderBy(s => s.Timestamp).ToList())
            {
                var tour = session.Vehicle.Tours.FirstOrDefault(x => x.Id == tourStatus.TourId);

                if (tour != null)
                {
                    log.DebugFormat("Merge: Changed tour {0} to {1}.", tourStatus.TourId, tourStatus.Status);

                    tour.Status = tourStatus.Status;

                    // Acknowledgment only clears NeedsConfirmation; a record without it leaves the
                    // flag as the session delivered it.
                    if (tourStatus.Acknowledgment)
                    {
                        tour.NeedsConfirmation = false;
                    }
                }
            }

            foreach (var messageStatus in database.MessageStatusSet.OrderBy(s => s.Timestamp).ToList())
            {
                var message = session.Vehicle.Messages.FirstOrDefault(x => x.Guid == messageStatus.Guid);

                if (message != null)
                {
                    log.DebugFormat("Merge: Changed message {0} to {1}.", messageStatus.Guid, messageStatus.Status);

                    message.Status = messageStatus.Status;

                    // Same rule as for tours: an acknowledged record clears NeedsConfirmation, and
                    // nothing here sets it.
                    if (messageStatus.Acknowledgment)
                    {
                        message.NeedsConfirmation = false;
                    }
                }
            }
        }
    }
}
