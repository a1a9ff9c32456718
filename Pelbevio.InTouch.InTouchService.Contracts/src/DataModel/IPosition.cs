using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Status;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    /// <summary>
    /// Id, StationId, timestamps and Station are not serialized; a position on the wire is
    /// identified by Number, PosNumber and ItemGuid.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public interface IPosition
    {
        int Id { get; }

        int StationId { get; set; }

        [JsonProperty]IDetailXml Details { get; set; }
        [JsonProperty]int Number { get; set; }
        /// <summary>
        /// Nullable, so clients must handle positions without a PosNumber.
        /// </summary>
        [JsonProperty]int? PosNumber { get; set; }
        [JsonProperty]long? TransportOrderNumber { get; set; }
        [JsonProperty]Guid? ItemGuid { get; set; }
        /// <summary>
        /// Getter only; Json.NET fills an existing collection on read when the implementing type
        /// creates one.
        /// </summary>
        [JsonProperty]IEnumerable<ISscc> SsccCodes { get; }

        DateTime? CreationTimestamp { get; set; }
        DateTime? LastChangeTimestamp { get; set; }

        IStation Station { get; set; }

        /// <summary>
        /// Sometimes the edit of std codes and other information is forbidden because of 
        /// some internal login in the planning system.
        /// If editing is not allowed, we just set this parameter to true.
        /// Null or false means that it is allowed to edit.
        /// </summary>
        [JsonProperty] bool? EditAllowed { get; set; }

        /// <summary>
        /// Contains information about all checks executed for position.
        /// </summary>
        [JsonProperty]IEnumerable<ICheckListData> CheckListData { get; }
    }
}
