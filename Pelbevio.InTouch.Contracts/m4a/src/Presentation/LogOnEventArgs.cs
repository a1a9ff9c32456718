/*
 * Carries numeric vehicle and driver identifications plus a code for a log-on. The constructor's
 * third argument, named driverPin, is stored as VehicleCode.
 */
using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class LogOnEventArgs : EventArgs
    {
        public LogOnEventArgs(int vehicleId, int driverId, int driverPin)
        {
            this.VehicleIdentification = vehicleId;
            this.DriverIdentification = driverId;
            this.VehicleCode = driverPin;
        }

        public int VehicleIdentification { get; private set; }

        public int DriverIdentification { get; private set; }

        public int VehicleCode { get; private set; }
    }
}
