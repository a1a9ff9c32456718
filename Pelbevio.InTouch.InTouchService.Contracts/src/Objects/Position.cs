/*
 * A position on a station, together with its SSCC codes. UpdateParent is called with the owning
 * station. It sets the back-reference and station id, then passes this position on to each SSCC.
 * Remove hands off to the concrete Station class, and the internal add and remove methods edit
 * this position's own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    public sealed class Position : IPosition
    {
        private IList<ISscc> ssccCodes;

        public int Id { get; set; }

        public int StationId { get; set; }

        public IDetailXml Details { get; set; }

        public int Number { get; set; }

        public int? PosNumber { get; set; }

        public long? TransportOrderNumber { get; set; }

        public Guid? ItemGuid { get; set; }

        /// <summary>
        /// Falls back to an empty list created on first read, so callers never get null.
        /// </summary>
        public IEnumerable<ISscc> SsccCodes => ssccCodes ?? (ssccCodes = new List<ISscc>(0));

        public DateTime? CreationTimestamp { get; set; }

        public DateTime? LastChangeTimestamp { get; set; }

        public IStation Station { get; set; }

        public bool? EditAllowed { get; set; }

        public IEnumerable<ICheckListData> CheckListData { get; set; }

        public void UpdateParent(IStation station)
        {
            this.Station = station;
            this.StationId = station.Id;
            if (ssccCodes != null)
            {
                // Copies the deserialized sequence into a new List, so later AddSscc and
                // RemoveSscc calls work on a list this position owns.
                ssccCodes = ssccCodes.ToList();
                foreach (ISscc sscc in SsccCodes)
                {
                    ((Sscc)sscc).UpdateParent(this);
                }
            }
        }

        public void Remove()
        {
            ((Station)this.Station).RemovePosition(this);
        }

        internal void RemoveSscc(Sscc sscc)
        {
            // Relies on ssccCodes already existing. It is null until an SSCC was added or
            // deserialized, or SsccCodes was read.
            this.ssccCodes.Remove(sscc);
        }

        internal void AddSscc(Sscc sscc)
        {
            (this.ssccCodes ?? (this.ssccCodes = new List<ISscc>())).Add(sscc);
        }
    }
}
