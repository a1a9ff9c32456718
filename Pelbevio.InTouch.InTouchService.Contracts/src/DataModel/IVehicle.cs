using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Login data, configuration, company, messages, tours and acknowledgement statuses are sent;
    /// ids and timestamps are not.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface IVehicle
    {
        /// <summary>
        /// Server ids are not serialized.
        /// </summary>
        int Id { get; set; }
        int CompanyId { get; set; }

        /// <summary>
        /// License number of tractor
        /// </summary>
        [JsonProperty]
        string LicenseNumber { get; set; }

        /// <summary>
        /// Login and Pin are serialized to clients with the vehicle.
        /// </summary>
        [JsonProperty]
        string Login { get; set; }
        [JsonProperty]
        int Pin { get; set; }

        /// <summary>
        /// Flag indicating if vehicle is from the company or the vehicle doesn't belong to the company.
        /// </summary>
        bool? IsOwnVehicle { get; set; }

        /// <summary>
        /// This is xml string which contains all configuration informations for vehicle.
        /// </summary>
        string ConfigurationXml { get; set; }

        /// <summary>
        /// The parsed configuration is sent; the raw ConfigurationXml is not.
        /// </summary>
        [JsonProperty]
        IInTouchConfiguration Configuration { get; set; }

        /// <summary>
        /// Getter only; the log level comes from the implementation.
        /// </summary>
        [JsonProperty]
        Level LogLevel { get; }

        /// <summary>
        /// Server configuration is never serialized.
        /// </summary>
        IInTouchServerConfiguration ServerConfiguration { get; set; }
        string Version { get; set; }

        /// <summary>
        /// Getter only; a numeric form of Version used for comparisons.
        /// </summary>
        int VersionInt { get; }

        /// <summary>
        /// Clients compare this counter to detect changes.
        /// </summary>
        [JsonProperty]
        int? ModificationCounter { get; set; }

        /// <summary>
        /// Server-side bookkeeping timestamps.
        /// </summary>
        DateTime? CreationTimestamp { get; set; }
        DateTime? LastChangeTimestamp { get; set; }

        /// <summary>
        /// The company is sent with the vehicle.
        /// </summary>
        [JsonProperty]
        ICompany Company { get; set; }
        /// <summary>
        /// GPS history and vehicle-originated messages stay server side.
        /// </summary>
        IEnumerable<IGpsData> Gpsdatas { get; }
        /// <summary>
        /// Messages and Tours are the collections sent to the device.
        /// </summary>
        [JsonProperty]
        IEnumerable<IMessage> Messages { get; }
        /// <summary>
        /// Not serialized.
        /// </summary>
        IEnumerable<IMessage> VehicleMessages { get; }
        IEnumerable<IStationStatus> StationStatuses { get; }
        [JsonProperty]
        IEnumerable<ITour> Tours { get; }
        IEnumerable<ITourStatus> TourStatuses { get; }
        IEnumerable<IVehicleSession> VehicleSessions { get; }

        /// <summary>
        /// Check timestamp is defined because of for example implementations
        /// in GetHostConfigData. The issue is with time span calculation.
        /// Because of that CheckTimestamp is defined. 
        /// This is the same timestamp as LastCommTimestamp.
        /// </summary>
        DateTime? CheckTimestamp { get; set; }
        /// <summary>
        /// Communication tracking kept only on the server.
        /// </summary>
        DateTime? LastCommTimestamp { get; set; }
        /// <summary>
        /// Nullable flag; null and false are distinct.
        /// </summary>
        bool? Inactive { get; set; }
        string ConfigurationVersion { get; set; }

        /// <summary>
        /// Enumerable of statuses which must be acknowledged on the client.
        /// </summary>
        [JsonProperty]
        IEnumerable<IGenericStatus> StatusToAcknowledge { get; }
    }
}
