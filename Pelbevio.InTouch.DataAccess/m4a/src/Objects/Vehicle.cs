/*
 * Holds one vehicle's data as an IVehicle: identity, login, configuration, last GPS position,
 * timestamps and its related sessions, tours and messages. UpdateParent takes one session and
 * makes it the vehicle's only session. It then sorts messages by timestamp, keeps only showable
 * tours with the latest planned start first, and links each tour and message back to this vehicle.
 * AddMessage inserts a message in timestamp order, and VehicleEx exposes it to code that holds
 * only an IVehicle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    public class Vehicle: IVehicle
    {
        public int Id { get; set; }
        public int CompanyId { get; set; }
        public string LicenseNumber { get; set; }
        public string VehicleLogin { get { return Login; }}
        public string Login { get; set; }
        public int Pin { get; set; }
        public string ConfigurationXml { get; set; }
        public IInTouchConfiguration Configuration { get; set; }
        public Level LogLevel { get; set; }
        public IInTouchServerConfiguration ServerConfiguration { get; set; }
        public DateTime? GpsTimestamp { get; set; }
        public decimal? Longitude { get; set; }
        public decimal? Latitude { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Always 0, whatever Version holds.
        /// </summary>
        public int VersionInt { get { return 0; } }
        public int? ModificationCounter { get; set; }
        public DateTime? CreationTimestamp { get; set; }
        public DateTime? LastChangeTimestamp { get; set; }
        public ICompany Company { get; set; }
        public IEnumerable<IStationStatus> StationStatuses { get; set; }
        private IEnumerable<ITour> tours;
        /// <summary>
        /// Created empty on first read, so Tours is never null; UpdateParent then filters and
        /// reorders whatever it holds.
        /// </summary>
        public IEnumerable<ITour> Tours { get { return tours ?? (tours = new List<ITour>()); } }
        public IEnumerable<ITourStatus> TourStatuses { get; set; }
        public IEnumerable<IVehicleSession> VehicleSessions { get; set; }
        public DateTime? CheckTimestamp { get; set; }
        public DateTime? LastCommTimestamp { get; set; }
        public bool ExternalFileMode { get { return true; } }
        public IEnumerable<IGpsData> Gpsdatas { get; set; }
        private IEnumerable<IMessage> messages;
        public IEnumerable<IMessage> Messages { get { return messages ?? (messages = new List<IMessage>()); } }
        public IEnumerable<IMessage> VehicleMessages { get; set; }

        public void UpdateParent(IVehicleSession vehicleSession)
        {
            // Replaces any earlier sessions rather than adding to them.
            VehicleSessions = new[] {vehicleSession};
            messages = Messages.OrderBy(m => m.Timestamp).ToArray();
            // Filtering runs before the loop below, so hidden tours get no parent link; tours
            // planned at 08:00 and 14:00 come out as 14:00, then 08:00.
            tours = Tours.Where(CanShow).OrderByDescending(t => t.PlannedFrom).ToArray();
            // Each tour and message must be the concrete Tour or Message class, or the cast throws
            // InvalidCastException.
            foreach (var tour in Tours)
            {
                ((Tour) tour).UpdateParent(this);
            }
            foreach (var message in Messages)
            {
                ((Message) message).UpdateParent(this);
            }
        }

        public void AddMessage(IMessage msg)
        {
            // The result is a deferred query that re-runs on each read of Messages; a message at
            // 11:00 added to ones at 10:00 and 12:00 lands between them.
            messages = Messages.Concat(new[] {msg}).OrderBy(m => m.Timestamp);
        }

        private static bool CanShow(ITour tour)
        {
            return tour.Status != TourStatus.Confirmed && tour.Status != TourStatus.OTWToDispatcher && tour.Status != TourStatus.Rejected;
        }
        // Members of the current service contracts that the M4A server does not send.
        public string ConfigurationVersion { get; set; }
        public bool? Inactive { get; set; }
        public bool? IsOwnVehicle { get; set; }
        public IEnumerable<IGenericStatus> StatusToAcknowledge { get; set; }
    }

    public static class VehicleEx
    {
        /// <summary>
        /// Throws InvalidCastException when the vehicle is not a Vehicle instance.
        /// </summary>
        public static void AddMessage(this IVehicle vehicle, IMessage msg)
        {
            ((Vehicle) vehicle).AddMessage(msg);
        }
    }
}
