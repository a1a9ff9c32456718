/*
 * Carries a full log-on request: company id and code, vehicle and driver logins as strings, a
 * numeric code and a force flag. All of them are fixed once constructed.
 */
namespace Pelbevio.InTouch.Contracts.Presentation
{
    using System;

    public class M4ALogOnEventArgs : EventArgs
    {
        public M4ALogOnEventArgs(int companyIdentification, int companyCode, string vehicleLogin, string driverLogin, int driverPin, bool forceLogin = false)
        {
            this.CompanyIdentification = companyIdentification;
            this.CompanyCode = companyCode;
            this.VehicleIdentification = vehicleLogin;
            this.DriverIdentification = driverLogin;
            // The driverPin argument is stored in VehicleCode.
            this.VehicleCode = driverPin;
            this.ForceLogin = forceLogin;
        }

        public int CompanyIdentification { get; private set; }

        public int CompanyCode { get; private set; }

        public string VehicleIdentification { get; private set; }

        public string DriverIdentification { get; private set; }

        public int VehicleCode { get; private set; }

        /// <summary>
        /// This get-only auto-property can be set only by the constructor, and it is false when the
        /// argument is omitted.
        /// </summary>
        public bool ForceLogin { get; }
    }
}
