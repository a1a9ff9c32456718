/*
 * Holds one position of a station with its detail data and timestamps; Station.UpdateParent casts
 * each of its positions to this type and calls UpdateParent to link it back.
 */
using System;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    public class Position : IPosition
    {
        public int StationId { get; set; }
        public IDetailXml Details { get; set; }
        public int Number { get; set; }
        public int? PosNumber { get; set; }
        public long? TransportOrderNumber { get; set; }
        public DateTime? CreationTimestamp { get; set; }
        public DateTime? LastChangeTimestamp { get; set; }
        public IStation Station { get; set; }
        public void UpdateParent(IStation station)
        {
            Station = station;
            // Keeps StationId in step with the linked station; passing a null station throws here
            // because Id is read from it.
            StationId = station.Id;
        }
        // Members of the current service contracts that the M4A server does not send.
        public System.Collections.Generic.IEnumerable<ICheckListData> CheckListData { get; set; }
        public bool? EditAllowed { get; set; }
        public int Id { get; set; }
        public Guid? ItemGuid { get; set; }
        public System.Collections.Generic.IEnumerable<ISscc> SsccCodes { get; set; }
    }
}
