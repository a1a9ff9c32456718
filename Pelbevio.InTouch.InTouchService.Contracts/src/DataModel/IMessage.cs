/*
 * Describes a text message between the service and a vehicle: its text, status, identifying Guid,
 * sender name, attached files and the status records kept for it, with timestamps inherited from
 * IXmlTimestamp and ICreationTimestamp.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IMessage : IXmlTimestamp, ICreationTimestamp
    {
        int Id { get; set; }
        int VehicleId { get; set; }

        /// <summary>
        /// Under the opt-in setting only members marked [JsonProperty] are serialized, so Id,
        /// VehicleId and the navigation properties stay out of the JSON.
        /// </summary>
        [JsonProperty]string Text { get; set; }
        [JsonProperty]MessageStatus Status { get; set; }
        [JsonProperty]Guid Guid { get; set; }

        [JsonProperty]bool NeedsConfirmation { get; set; }
        [JsonProperty]bool FromVehicle { get; set; }

        [JsonProperty]long? CarloReference { get; set; }

        [JsonProperty]string SenderFirstName { get; set; }
        [JsonProperty]string SenderLastName { get; set; }


        IVehicle Vehicle { get; set; }
        IEnumerable<IMessageStatus> Messagestatuses { get; }
        ICollection<IFile> AttachedFiles { get; }

        DateTime LastChangeTimestamp { get; }
        string ProcessedByVersion { get; set; }
    }
}
