/*
 * Describes an item synchronized per session through a unique name, a session id, a modification
 * counter and a sent flag.
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface ISyncable : IXmlTimestamp
    {
        string UniqueName { get; }
        string SessionId { get; set; }
        int? ModificationCounter { get; set; }
        bool Sent { get; set; }
    }
}
