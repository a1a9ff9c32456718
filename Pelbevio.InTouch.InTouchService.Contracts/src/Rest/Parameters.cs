/*
 * Collects the parameter name strings for REST calls: session id and modification counter, company
 * id and pin, driver and vehicle login, vehicle pin, device, guid, url and recalculate.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Rest
{
    public static class Parameters
    {
        public const string SessionId = "sessionId";
        public const string ModificationCounter = "modificationCounter";
        public const string CompanyId = "companyId";

        public const string CompanyPin = "companyPin";

        /// <summary>
        /// Changing a value here changes the parameter name for every caller that uses the
        /// constant.
        /// </summary>
        public const string DriverLogin = "driverLogin";
        public const string VehicleLogin = "vehicleLogin";
        public const string VehiclePin = "vehiclePin";
        public const string Device = "device";

        public const string Guid = "guid";

        public const string Url = "url";

        public const string Recalculate = "recalculate";
    }
}
