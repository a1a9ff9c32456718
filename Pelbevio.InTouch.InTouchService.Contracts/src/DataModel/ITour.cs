using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// VehicleId, driver ids, timestamps and navigation members are server-only.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface ITour
    {
        /// <summary>
        /// Local database id, distinct from CarloTourNr.
        /// </summary>
        [JsonProperty]
        int Id { get; set; }
        /// <summary>
        /// This is CarlOne tour number (PPNR)
        /// </summary>
        [JsonProperty]
        long CarloTourNr { get; set; }
        int VehicleId { get; set; }

        /// <summary>
        /// Special instructions how the tour should be executed. 
        /// E.g German text or 60 signs.
        /// </summary>
        [JsonProperty]
        string Description { get; set; }
        /// <summary>
        /// Status and receipt status are separate enums and are sent independently.
        /// </summary>
        [JsonProperty]
        TourStatus Status { get; set; }
        [JsonProperty]
        TourReceiptStatus StatusReceipt { get; set; }

        /// <summary>
        /// Tractor plate number
        /// </summary>
        [JsonProperty]
        string Trailer { get; set; }

        /// <summary>
        /// Flag indicating change of tour.
        /// Tour is flagged as changed when there are some changes on the stations. eg. update of points.
        /// </summary>
        [JsonProperty]
        bool Changed { get; set; }
        /// <summary>
        /// Marks whether the driver must confirm the tour.
        /// </summary>
        [JsonProperty]
        bool NeedsConfirmation { get; set; }

        /// <summary>
        /// CarlOne reference number (PSNR)
        /// There can be multiple CarlOneNumbers for tour.
        /// </summary>
        [JsonProperty]
        long CarloReferenceNumber { get; set; }

        /// <summary>
        /// Planned start of the tour
        /// </summary>
        [JsonProperty]
        DateTime? PlannedFrom { get; set; }

        /// <summary>
        /// Planned end of the tour
        /// </summary>
        [JsonProperty]
        DateTime? PlannedTo { get; set; }

        /// <summary>
        /// Planned start of the tour in local time.
        /// </summary>
        [JsonProperty]
        DateTime? LocalPlannedFrom { get; set; }

        /// <summary>
        /// Planned end of the tour in local time.
        /// </summary>
        [JsonProperty]
        DateTime? LocalPlannedTo { get; set; }

        /// <summary>
        /// Getter only; the implementation maintains the last change time.
        /// </summary>
        DateTime LastChangeTimestamp { get; }

        /// <summary>
        /// Up to three drivers; null slots mean no driver assigned.
        /// </summary>
        int? Driver1Id { get; set; }
        int? Driver2Id { get; set; }
        int? Driver3Id { get; set; }

        /// <summary>
        /// Optional; null when no vehicle dimensions or tour lines are sent.
        /// </summary>
        [JsonProperty]
        ITourExtraInfo ExtraInfo { get; set; }

        /// <summary>
        /// Stations are serialized with the tour, while status histories stay on the server.
        /// </summary>
        [JsonProperty]
        IEnumerable<IStation> Stations { get; }
        /// <summary>
        /// Not serialized; server-side status history.
        /// </summary>
        IEnumerable<IStationStatus> StationStatuses { get; }

        /// <summary>
        /// Navigation members, not serialized.
        /// </summary>
        IVehicle Vehicle { get; set; }
        IEnumerable<ITourStatus> TourStatuses { get; }

        /// <summary>
        /// Contains information about all checks executed for tour.
        /// </summary>
        [JsonProperty]
        IEnumerable<ICheckListData> CheckListData { get; }
    }
}
