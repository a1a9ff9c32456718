/*
 * Status that attaches a scanned SSCC code to every position in the vehicle's tours that carries
 * the given item GUID. Update searches all stations of all tours and adds a new Sscc to each
 * matching position that lacks the code. A freshly created status that matches no position is
 * marked Invalid.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// A status containing the SSCC scan information
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public sealed class AddSsccStatus : GenericStatusBase, IStationReletedStatus
    {
        public AddSsccStatus(string sessionId, (decimal Latitude, decimal Longitude)? gpsData)
            : base(sessionId, gpsData)
        {
        }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public override void Update(IVehicleSession session)
        {
            // Matches are collected across all tours, so an item GUID that appears at several
            // stations, such as a loading and an unloading stop, receives the code at each one.
            var positions = session.Vehicle.Tours.SelectMany(t => t.Stations)
                .SelectMany(s => s.Positions)
                .Where(p => p.ItemGuid == ItemGuid)
                .ToList();

            // Only a status still in the New state is rejected when nothing matches; in any other
            // state, no match just leaves the loop empty.
            if (TransferStatus == StatusState.New && !positions.Any())
            {
                TransferStatus = StatusState.Invalid;
                return;
            }

            foreach (var position in positions)
            {
                // Skips only this position when the code is already present, so later positions
                // in the list are still updated.
                if (position.SsccCodes.Any(s => s.Code == Code))
                    continue;

                // Both the loading and unloading line lists start out holding only this code.
                Sscc sscc = new Sscc
                {
                    Code = Code,
                    EditAllowed = true,
                    Position = position,
                    ExtraInfo = new SsccExtraInfo
                    {
                        SsccLinesLoading = new[] { Code },
                        SsccLinesUnloading = new[] { Code },
                    },
                };

                // The scan status is copied only at loading stations; at other station types this
                // method leaves Status unset.
                if (position.Station.Type == StationType.Loading)
                    sscc.Status = ScanStatus;

                ((Position)position).AddSscc(sscc);
            }
        }

        #endregion

        public Guid ItemGuid { get; set; }

        public int StationId { get; set; }

        public string Code { get; set; }

        public int ScanStatus { get; set; }

        public int TransportStatus { get; set; }

        public string CustomData { get; set; }

        public string Master { get; set; }

        #region Overrides of Object

        public override string ToString()
        {
            return $"ItemGuid {ItemGuid} Code {Code} ScanStatus {ScanStatus} {base.ToString()}";
        }

        #endregion
    }
}
