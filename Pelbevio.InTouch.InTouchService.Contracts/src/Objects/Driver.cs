using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System.Collections.Generic;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Driver contact information.
  /// </summary>
  internal sealed class Driver : IDriver
  {
    /// <summary>
    /// The Id of the driver.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// The companyId the driver belongs to.
    /// </summary>
    public int CompanyId { get; set; }

    /// <summary>
    /// The first name of the driver.
    /// </summary>
    public string FirstName { get; set; }

    /// <summary>
    /// The last name of the driver.
    /// </summary>
    public string LastName { get; set; }

    /// <summary>
    /// The Id to login into inTouch.
    /// </summary>
    public int DriverId
    {
      // Returns -1 when Login is null or not an integer, e.g. "42" gives 42 and "abc" gives -1.
      get
      {
        int i;
        if (int.TryParse(Login, out i))
        {
          return i;
        }

        return -1;
      }
    }

    /// <summary>
    /// The Id to login into inTouch.
    /// </summary>
    public string DriverLogin
    {
      get
      {
        return Login;
      }
    }

    /// <summary>
    /// The driver/agent's COM-server login name.
    /// </summary>
    public string Login { get; set; }

    /// <summary>
    /// The parent company object
    /// </summary>
    public ICompany Company { get; set; }

    public IEnumerable<IVehicleSession> VehicleSessions { get; set; }

    public string ConfigurationVersion { get; set; }

    public bool? Inactive { get; set; }

    /// <summary>
    /// Replaces all sessions with this single one and takes the company from its vehicle. Throws if
    /// the session or its Vehicle is null.
    /// </summary>
    public void UpdateParent(IVehicleSession vehicleSession)
    {
      VehicleSessions = new[] { vehicleSession };
      Company = vehicleSession.Vehicle.Company;
    }
  }
}
