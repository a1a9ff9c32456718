/*
 * Records one status reported for a station, naming the vehicle, tour and station by id and by
 * navigation property, with detail XML, remarks, weight and the version that processed it.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IStationStatus : IXmlTimestamp, ICreationTimestamp
    {
        int Id { get; }
        int VehicleId { get; set; }
        int TourId { get; set; }
        int StationId { get; set; }
        StationStatus Status { get; set; }

        string DetailXml { get; set; }

        string Wab1 { get; set; }
        string Wab2 { get; set; }

        int Weight { get; set; }

        IStation Station { get; set; }
        ITour Tour { get; set; }
        IVehicle Vehicle { get; set; }

        /// <summary>
        /// Field for customData, contains station status object as a string.
        /// </summary>
        string CustomData { get; set; }

        /// <summary>
        /// No member declared here is marked [JsonProperty], so under the opt-in setting only
        /// inherited marked members reach the JSON.
        /// </summary>
        string LoadingUnitsExchange { get; set; }

        string ProcessedByVersion { get; set; }
    }
}
