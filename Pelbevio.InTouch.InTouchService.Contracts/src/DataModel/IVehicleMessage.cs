/*
 * Stores a text message linked to a vehicle, with its own Timestamp and Guid; unlike IMessage it
 * has no status or sender fields.
 */
using System;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IVehicleMessage : ICreationTimestamp
    {
        int Id { get; }

        int VehicleId { get; set; }

        string Text { get; set; }

        DateTime Timestamp { get; set; }
        Guid Guid { get; set; }
        IVehicle Vehicle { get; set; }
    }
}
