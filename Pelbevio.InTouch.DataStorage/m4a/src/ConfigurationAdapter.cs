/*
 * Holds company, vehicle and user log-on values, two PINs, a web service URL and a login state as
 * plain settable properties with no checks.
 */
using Pelbevio.InTouch.Contracts.ObjectModel;

namespace Pelbevio.InTouch.DataStorage
{
    public class ConfigurationAdapter : IConfiguration
    {
        #region IConfiguration implemetation
        public int CompanyLogOn { get; set; }

        public int CompanyPin { get; set; }

        public string VehicleLogOn { get; set; }

        public string UserLogOn { get; set; }

        public int VehiclePin { get; set; }

        public string WebServiceUrl { get; set; }

        public Contracts.Presentation.LoginState LoginState { get; set; }
        #endregion

        /// <summary>
        /// Writes every property into one line, both PINs included; null strings appear as empty
        /// text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ConfigurationAdapter CompanyLogOn {0} CompanyPin {1} VehicleLogOn {2} UserLogOn {3} VehiclePin {4} WebServiceUrl {5} LoginState {6}",
                CompanyLogOn, CompanyPin, VehicleLogOn, UserLogOn, VehiclePin, WebServiceUrl, LoginState);
        }
    }
}
