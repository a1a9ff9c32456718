/*
 * Status that records the result of scanning an existing SSCC code. It is built directly or from
 * an AddSsccStatus, whose ScanStatus becomes Status. Update finds the code by station id, item
 * GUID and code, then writes the status and master onto it. It also copies the master to the same
 * code at associated unloading stations, and marks itself Invalid when the code cannot be found.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// A status containing the SSCC scan information
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class SsccScannedStatus : GenericStatusBase, IStationReletedStatus
    {
        [JsonConstructor]
        public SsccScannedStatus(string sessionId, (decimal Latitude, decimal Longitude)? gpsData)
            : base(sessionId, gpsData)
        {
        }

        /// <summary>
        /// The base copy constructor keeps the StatusId, session and timestamps of the add status,
        /// so both share one StatusId.
        /// </summary>
        public SsccScannedStatus(AddSsccStatus status)
            : base(status)
        {
            Code = status.Code;
            ItemGuid = status.ItemGuid;
            Status = status.ScanStatus;
            TransportStatus = status.TransportStatus;
            StationId = status.StationId;
            CustomData = status.CustomData;
            Master = status.Master;
        }

        protected SsccScannedStatus(SsccScannedStatus status)
            : base(status)
        {
            Code = status.Code;
            ItemGuid = status.ItemGuid;
            Status = status.Status;
            TransportStatus = status.TransportStatus;
            StationId = status.StationId;
            CustomData = status.CustomData;
            Master = status.Master;
        }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public override void Update(IVehicleSession session)
        {
            // Only the first station with this id across all tours is used; a missing station,
            // position or code yields null through the conditional chain.
            var station = session.Vehicle.Tours.SelectMany(t => t.Stations)
                .FirstOrDefault(s => s.Id == StationId);
            var sscc = station?.Positions.FirstOrDefault(p => p.ItemGuid == ItemGuid)
                ?.SsccCodes.FirstOrDefault(s => s.Code == Code);

            if (sscc != null)
            {
                sscc.Status = Status;
                sscc.Master = Master;
                // For a station that is not an unloading stop, the master is also set on the first
                // equal code found at associated unloading stations; the Status there is left
                // untouched.
                if (sscc.Position.Station.Type != StationType.Unloading)
                {
                    var c = sscc.Position.Station.AssociatedStations
                        .Where(s => s.Type == StationType.Unloading)
                        .SelectMany(s => s.Positions)
                        .SelectMany(p => p.SsccCodes)
                        .FirstOrDefault(s => s.Code == Code);
                    // Finding no matching code there is not treated as an error.
                    if (c != null)
                    {
                        c.Master = Master;
                    }
                }
            }
            else
                TransferStatus = StatusState.Invalid;
        }

        #endregion

        public Guid ItemGuid { get; set; }

        public string Code { get; set; }

        public int Status { get; set; }

        public int TransportStatus { get; set; }

        public int StationId { get; set; }

        public string CustomData { get; set; }

        public string Master { get; set; }

        #region Overrides of Object

        public override string ToString()
        {
            return $"ItemGuid {ItemGuid} Code {Code}  Status {Status}  {base.ToString()}";
        }

        #endregion
    }
}
