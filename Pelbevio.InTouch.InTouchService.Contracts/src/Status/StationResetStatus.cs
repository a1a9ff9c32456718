/*
 * Status that resets one station of the vehicle's tours. Update takes the first station with
 * StationId across all tours, sets its status to Unknown and clears every scanned SSCC status
 * under its positions. When no station matches, the status turns Invalid.
 */
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.Linq;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// A status containing the station reset information
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class StationResetStatus : GenericStatusBase, IStationReletedStatus
    {
        public StationResetStatus(string sessionId, (decimal Latitude, decimal Longitude)? gpsData)
            : base(sessionId, gpsData)
        {
        }

        /// <summary>
        /// The copy constructor keeps StationId along with the base fields.
        /// </summary>
        protected StationResetStatus(StationResetStatus status)
            : base(status)
        {
            StationId = status.StationId;
        }

        public int StationId { get; set; }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public override void Update(IVehicleSession session)
        {
            var station = session.Vehicle.Tours.SelectMany(t => t.Stations)
                .FirstOrDefault(s => s.Id == StationId);

            if (station != null)
            {
                station.Status = StationStatus.Unknown;
                // Only codes that hold a status are changed, and codes already null stay as they
                // are, so applying the reset twice gives the same result.
                foreach (var sscc in station.Positions.SelectMany(p => p.SsccCodes).Where(s => s.Status.HasValue))
                {
                    sscc.Status = null;
                }
            }
            else
                TransferStatus = StatusState.Invalid;
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            return $"StationId {StationId} {base.ToString()}";
        }

        #endregion
    }
}
