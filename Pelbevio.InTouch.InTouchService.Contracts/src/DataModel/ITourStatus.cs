/*
 * Records one status reported for a tour, like IStationStatus but without station fields: vehicle
 * and tour ids with their navigation properties, detail XML, a custom data string and the
 * processing version.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface ITourStatus : IXmlTimestamp, ICreationTimestamp
    {
        int Id { get; }

        int VehicleId { get; set; }
        int TourId { get; set; }
        string DetailXml { get; set; }
        TourStatus Status { get; set; }

        ITour Tour { get; set; }
        IVehicle Vehicle { get; set; }

        /// <summary>
        /// Field for customData, contains tour status object as a string.
        /// </summary>
        string CustomData { get; set; }
        string ProcessedByVersion { get; set; }
    }
}
