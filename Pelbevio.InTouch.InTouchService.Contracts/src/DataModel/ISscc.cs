using System.Collections.Generic;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Id and Position are not serialized; the code string identifies an SSCC on the wire.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface ISscc
    {
        int Id { get; set; }
        IPosition Position { get; set; }

        /// <summary>
        /// Code of the Sscc.
        /// </summary>
        [JsonProperty]string Code { get; set; }
        /// <summary>
        /// Status is a plain nullable int, not an enum, so its values are not constrained here.
        /// </summary>
        [JsonProperty]int? Status { get; set; }
        /// <summary>
        /// Order is not nullable, so a deserialized SSCC without it gets 0.
        /// </summary>
        [JsonProperty]int Order { get; set; }

        /// <summary>
        /// Sometimes the edit of std codes and other information is forbidden because of 
        /// some internal login in the planning system.
        /// If editing is not allowed, we just set this parameter to true.
        /// Null or false means that it is allowed to edit.
        /// </summary>
        bool? EditAllowed { get; set; }

        /// <summary>
        /// Code of master SSCC 
        /// </summary>
        [JsonProperty] string Master { get; set; }

        /// <summary>
        /// Some additional information for one SSCC Code. 
        /// E.g. loading/unloading information.
        /// </summary>
        [JsonProperty] ISsccExtraInfo ExtraInfo { get; set; }

        /// <summary>
        /// Contains information about all checks executed for SSCC.
        /// </summary>
        /// <remarks>Check list data can be sent from service to client or oposite.</remarks>
        [JsonProperty]IEnumerable<ICheckListData> CheckListData { get; }
    }
}
