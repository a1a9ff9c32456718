/*
 * Status that resets an entire tour. Update finds the tour by TourId and sets it to Read. For each
 * of its stations it sets the status to Unknown, clears the problem flag and removes every
 * recorded SSCC scan status. If the vehicle has no tour with that id, the status becomes Invalid.
 */
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.Linq;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// A status containing the tour reset information
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class TourResetStatus : GenericStatusBase, ITourRelatedStatus
    {
        public TourResetStatus(string sessionId, (decimal Latitude, decimal Longitude)? gpsData)
            : base(sessionId, gpsData)
        {
        }

        protected TourResetStatus(TourResetStatus status)
            : base(status)
        {
            TourId = status.TourId;
        }

        public int TourId { get; set; }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Updates the data of the current session.
        /// </summary>
        /// <param name="session">The session the data should be updated for.</param>
        public override void Update(IVehicleSession session)
        {
            // Only the vehicle's own tours are searched, and only the first one with a matching id
            // is used.
            var tour = session.Vehicle.Tours.FirstOrDefault(t => t.Id == TourId);

            if (tour != null)
            {
                // The tour itself goes back to Read, while its stations fall back to Unknown.
                tour.Status = TourStatus.Read;
                foreach (var station in tour.Stations)
                {
                    station.Status = StationStatus.Unknown;
                    station.ProblemReported = false;
                    foreach (var sscc in station.Positions.SelectMany(p => p.SsccCodes).Where(s => s.Status.HasValue))
                    {
                        sscc.Status = null;
                    }
                }
            }
            else
                TransferStatus = StatusState.Invalid;
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            return $"TourId {TourId} {base.ToString()}";
        }

        #endregion
    }
}
