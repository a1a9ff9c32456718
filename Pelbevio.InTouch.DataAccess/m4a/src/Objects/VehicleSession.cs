/*
 * Records one login session tying a vehicle to a driver, with login and end times, device, SIM and
 * version details, push settings and a URL. UpdateParent passes this session to both the vehicle
 * and the driver so each links back to it. Vehicle and Driver must be set to the concrete Vehicle
 * and Driver classes before it is called.
 */
using System;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    public class VehicleSession: IVehicleSession
    {
        public int? VehicleId { get; set; }
        public DateTime DateLogin { get; set; }
        public DateTime DateSessionEnd { get; set; }
        public int? DriverId { get; set; }
        // Newtonsoft.Json skips this field while serializing if it is not declared explicitely
        [Newtonsoft.Json.JsonProperty]
        public string SessionId { get; set; }
        public string Device { get; set; }
        public string Simimsi { get; set; }
        public string Version { get; set; }
        public DateTime? CreationTimestamp { get; set; }
        public DateTime? LastChangeTimestamp { get; set; }
        public IDriver Driver { get; set; }
        public IVehicle Vehicle { get; set; }
        public int? Pending { get; set; }
        public int? ModificationCounter { get; set; }
        public string FileChecksum { get; set; }
        public IPushNotificationSettings PushNotification { get; set; }
        public string Url { get; set; }

        public string GetExternalUrl(string sufix)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The vehicle is updated before the driver, so a null Driver fails only after the vehicle
        /// side is done.
        /// </summary>
        public void UpdateParent()
        {
            ((Vehicle) Vehicle).UpdateParent(this);
            ((Driver)Driver).UpdateParent(this);
        }
    }
}
