/*
 * Records one status of a message, linked through MessageId and Message; none of its own members
 * is marked [JsonProperty] for the opt-in JSON.
 */
using System;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IMessageStatus : IXmlTimestamp, ICreationTimestamp
    {
        int Id { get; }

        int MessageId { get; set; }
        MessageStatus Status { get; set; }
        Guid Guid { get; set; }

        IMessage Message { get; set; }
        string ProcessedByVersion { get; set; }
    }
}
