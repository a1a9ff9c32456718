using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// All wire members are opt-in; unmarked members below stay on the server.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface IStation
    {
        /// <summary>
        /// Id and TourId are serialized here, unlike in IPosition, so clients can link stations to
        /// tours.
        /// </summary>
        [JsonProperty]
        int Id { get; set; }
        [JsonProperty]
        int TourId { get; set; }
        /// <summary>
        /// Each station has one carloNumber putting in TNr.
        /// It can have multiple clestideNumbers which are mirroring TNr.
        /// If Station has more than one clestideNumber (are mirroring), then they 
        /// will be shown from the database. This happens when planning adds one detail to mirroring tanevents.
        /// </summary>
        [JsonProperty]
        long TaNr { get; set; }

        /// <summary>
        /// Status of station could me different than it was at the time station was sent to device.
        /// So in order to see the current status, we can check this status.
        /// </summary>
        [JsonProperty]
        StationStatus Status { get; set; }

        /// <summary>
        /// Address and contact fields are free text with no format enforced by the contract.
        /// </summary>
        [JsonProperty]
        string Country { get; set; }
        [JsonProperty]
        string Zip { get; set; }
        [JsonProperty]
        string City { get; set; }
        [JsonProperty]
        string Street { get; set; }
        [JsonProperty]
        string ContactName { get; set; }
        [JsonProperty]
        string ContactTelephone { get; set; }
        [JsonProperty]
        string ContactMobile { get; set; }
        [JsonProperty]
        string ContactCompany { get; set; }

        /// <summary>
        /// Cycle is actually setting which marks this station as cyclic or not.
        /// e.g. 0 -> means station is not cyclic
        /// e.g. 1 -> cycle station every hour
        /// e.g. 2 -> cycle station every two hours
        /// ....
        /// </summary>
        [JsonProperty] short Cycle { get; set; }

        /// <summary>
        /// Beginning of station transport.
        /// </summary>
        [JsonProperty]
        DateTime? PlannedFrom { get; set; }

        /// <summary>
        /// The end of the station transport
        /// </summary>
        [JsonProperty]
        DateTime? PlannedTo { get; set; }

        /// <summary>
        /// Planned time of station/tour in local time.
        /// </summary>
        [JsonProperty]
        DateTime? LocalPlannedFrom { get; set; }

        /// <summary>
        /// Local counterpart of PlannedTo, in the same way LocalPlannedFrom pairs with PlannedFrom.
        /// </summary>
        [JsonProperty]
        DateTime? LocalPlannedTo { get; set; }

        /// <summary>
        /// Type and Group are sent as numbers, so enum or group values must stay stable.
        /// </summary>
        [JsonProperty]
        StationType Type { get; set; }
        [JsonProperty]
        short Group { get; set; }

        /// <summary>
        /// Detail and signature data travel as IDetailXml objects rather than raw strings.
        /// </summary>
        [JsonProperty]
        IDetailXml Detail { get; set; }
        [JsonProperty]
        IDetailXml SignatureData { get; set; }

        /// <summary>
        /// Decimal coordinates, nullable for stations without a known location.
        /// </summary>
        [JsonProperty]
        decimal? Latitude { get; set; }
        [JsonProperty]
        decimal? Longitude { get; set; }

        /// <summary>
        /// Same stations all over the world have the same number.
        /// Stations which are different should have unique id across the world.
        /// </summary>
        [JsonProperty]
        long CarloStationId { get; set; }

        /// <summary>
        /// Caption and the description lines are display text for the driver.
        /// </summary>
        [JsonProperty]
        string Caption { get; set; }
        [JsonProperty]
        string DescLine1 { get; set; }
        [JsonProperty]
        string DescLine2 { get; set; }
        /// <summary>
        /// Additional lines for station. This lines can be included in station drawing or reports.
        /// This is only general information which is important for the driver.
        /// </summary>
        [JsonProperty]
        string[] DescLines { get; set; }

        /// <summary>
        /// Remarks to station.
        /// </summary>
        [JsonProperty]
        string Wab1 { get; set; }
        /// <summary>
        /// Second remark line, paired with Wab1.
        /// </summary>
        [JsonProperty]
        string Wab2 { get; set; }

        /// <summary>
        /// Weight of this station.
        /// </summary>
        [JsonProperty]
        int? Weight { get; set; }

        /// <summary>
        /// Not serialized; the server alone tracks creation time.
        /// </summary>
        DateTime? CreationTimestamp { get; set; }

        /// <summary>
        /// This includes changes on this station or some of the positions that belong to this station.
        /// </summary>
        DateTime? LastChangeTimestamp { get; set; }

        /// <summary>
        /// A list of positions belonging to station.
        /// </summary>
        [JsonProperty]
        IEnumerable<IPosition> Positions { get; }
        /// <summary>
        /// Read-only like Positions; clients receive loading units but replace the collection only
        /// through the implementation.
        /// </summary>
        [JsonProperty]
        IEnumerable<ILoadingUnit> LoadingUnits { get; }
        
        /// <summary>
        /// A list of other directly associated stations.
        /// </summary>
        IEnumerable<IStation> AssociatedStations { get; }
        /// <summary>
        /// The associated stations themselves are not serialized, only their ids, which avoids
        /// sending cyclic station graphs.
        /// </summary>
        [JsonProperty]
        long[] AssociatedStationsIds { get; set; }

        /// <summary>
        /// List of transport orders which are in the station.
        /// </summary>
        [JsonProperty]
        long[] TransportOrders { get; set; }

        /// <summary>
        /// List of transport orders, which were or will be loaded or unloaded at at that station
        /// </summary>
        IEnumerable<long> TransportOrdersAll { get; }

        /// <summary>
        /// Tour and status history are navigation members and never sent to clients.
        /// </summary>
        ITour Tour { get; set; }
        IEnumerable<IStationStatus> StationStatuses { get; }
        /// <summary>
        /// Optional block; it may be null when no extra station data exists.
        /// </summary>
        [JsonProperty]
        IStationExtraInfo ExtraInfo { get; set; }

        /// <summary>
        /// Represents report values which should be generated by backend.
        /// Each report value is represented with key and with value.
        /// Key can be e.g. filename of file report
        /// Value can be e.g. value which should be included in text report.
        /// 
        /// There are special keys which are predefined:
        /// 1. Info -  Value which shows generation info (device name, timestamp, ...).
        /// 2. Date - Date of report value generation.
        /// 3. Time -  -  Time of report value generation.
        /// 4. DateTime - DateTime of report value generation.
        /// 5. Phone - Phone number of device.     
        /// </summary>
        [JsonProperty]
        IReportValue[] DefaultReportValues { get; set; }

        /// <summary>
        /// Configuration type which is used for current station.
        /// This configuration type is mapped with configuration defined in driver configuration.
        /// Client can than select also the configuration by name or unique name.
        /// </summary>
        [JsonProperty]
        long? ConfigurationType { get; set; }

        /// <summary>
        /// Not serialized, so clients resolve the name from ConfigurationType.
        /// </summary>
        string ConfigurationName { get; set; }

        /// <summary>
        /// If this station could have a problem and if this flag is true, then the driver must 
        /// report problem. If not driver can process station further.
        /// </summary>
        [JsonProperty]
        bool? ProblemReported { get; set; }

        /// <summary>
        /// Contains information about all checks executed for station.
        /// Check list data can be sent from service to client or oposite.
        /// </summary>
        [JsonProperty]
        IEnumerable<ICheckListData> CheckListData { get; }

        /// <summary>
        /// This flag prevents changing scanning codes in this station.
        /// </summary>
        [JsonProperty]
        bool? PreventScan { get; set; }

        /// <summary>
        /// This flag prevents applying new status on this station.
        /// </summary>
        [JsonProperty]
        bool? PreventNewStatus { get; set; }
    }
}
