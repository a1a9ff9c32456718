/*
 * Holds login values passed in through an incoming intent's extras. SetupLoginData copies them
 * into static properties and sets RemoteLogin. Clear resets them. The state is static for the
 * whole process, so the values stay until the next SetupLoginData or Clear call.
 */
using Android.Content;

namespace Pelbevio.InTouch.XForms.Droid.Platform
{
    internal static class RemoteLoginData
    {
        private const string IntentIntouchPrefix = "intouch.";
        private const string IntentCompanyId = "intouch.companyid";
        private const string IntentCompanyPin = "intouch.companypin";
        private const string IntentDriverId = "intouch.driverid";
        private const string IntentVehicleId = "intouch.vehicleid";
        private const string IntentVehiclePin = "intouch.vehiclepin";

        public static int CompanyId { get; private set; }
        public static int CompanyPin { get; private set; }
        public static string DriverId { get; private set; }
        public static string VehicleId { get; private set; }
        public static int VehiclePin { get; private set; }
        public static bool RemoteLogin { get; private set; }

        public static void SetupLoginData(Intent intent)
        {
            // A missing extra or a null Extras bundle gives 0, and missing string extras give
            // null. Clear instead sets -1 and string.Empty.
            CompanyId = intent.Extras?.GetInt(IntentCompanyId) ?? 0;
            CompanyPin = intent.Extras?.GetInt(IntentCompanyPin) ?? 0;
            VehiclePin = intent.Extras?.GetInt(IntentVehiclePin) ?? 0;
            DriverId = intent.GetStringExtra(IntentDriverId);
            VehicleId = intent.GetStringExtra(IntentVehicleId);

            // Set to true even when the intent carried none of the expected extras.
            RemoteLogin = true;
        }

        public static void Clear()
        {
            CompanyId = -1;
            CompanyPin = -1;
            VehiclePin = -1;
            DriverId = string.Empty;
            VehicleId = string.Empty;
            RemoteLogin = false;
        }
    }
}
