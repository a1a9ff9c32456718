/*
 * Login by vehicle on top of ILoginViewModel: a vehicle login, a numeric PIN, a driver login and
 * the command to log in.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IVehicleLoginViewModel : ILoginViewModel
    {
        string VehicleLogin { get; set; }
        int VehiclePin { get; set; }
        string DriverLogin { get; set; }
        ICustomCommand VehicleLoginCommand { get; }
    }
}
