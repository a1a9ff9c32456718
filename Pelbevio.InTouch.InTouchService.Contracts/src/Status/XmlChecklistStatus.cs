using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Status
{
    /// <summary>
    /// A status containing a <see cref="ChecklistResult"/>.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class XmlChecklistStatus : GenericStatusBase
    {
        /// <summary>
        /// Builds a new status with a fresh StatusId, current UTC time and New state.
        /// </summary>
        public XmlChecklistStatus(string sessionId, (decimal Latitude, decimal Longitude)? gpsData)
            : base(sessionId, gpsData)
        {
        }

        /// <summary>
        /// Copies base fields together with Result, the numbers, the ids and the storage path.
        /// </summary>
        protected XmlChecklistStatus(XmlChecklistStatus status)
            : base(status)
        {
            Result = status.Result;
            TourNumber = status.TourNumber;
            TransportOrderNumber = status.TransportOrderNumber;
            VehicleId = status.VehicleId;
            DriverId = status.DriverId;
            PositionNumber = status.PositionNumber;
            ChecklistStoragePath = status.ChecklistStoragePath;
        }

        public ChecklistResult Result { get; set; }

        public long? TourNumber { get; set; }

        public long? TransportOrderNumber { get; set; }

        public string VehicleId { get; set; }

        public string DriverId { get; set; }

        public int? PositionNumber { get; set; }

        /// <summary>
        /// Not serialized, so the path stays only with the local instance.
        /// </summary>
        [JsonIgnore]
        public string ChecklistStoragePath { get; set; }

        #region Overrides of GenericStatusBase

        /// <summary>
        /// Checklists change no session data, so Update does nothing and never marks the status
        /// Invalid.
        /// </summary>
        public override void Update(IVehicleSession session)
        {
            // there is no useful update to perform for new checklists.
        }

        #endregion
    }
}
