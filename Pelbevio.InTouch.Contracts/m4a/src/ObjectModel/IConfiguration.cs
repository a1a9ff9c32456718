/*
 * Persisted login configuration: numeric company id, company PIN and vehicle PIN, string vehicle
 * and user logons, the web service URL and the login state.
 */
using Pelbevio.InTouch.Contracts.Presentation;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    public interface IConfiguration
    {
        int CompanyLogOn { get; set; }

        int CompanyPin { get; set; }

        string VehicleLogOn { get; set; }

        string UserLogOn { get; set; }

        int VehiclePin { get; set; }

        string WebServiceUrl { get; set; }

        LoginState LoginState { get; set; }
    }
}
