using System.ComponentModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Subinteractions needed for the login.
    /// </summary>
    public enum LoginSubInteraction
    {
        /// <summary>
        /// Main company interaction.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        CompanyInteraction = 0,

        /// <summary>
        /// Main driver/vehicle interaction.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        VehicleInteraction = 1,

        /// <summary>
        /// Progress indicator.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        ProgressInteraction = 2,
        // The forms of the logon screen: company verification, vehicle and driver login, waiting.
        VerificationForm = CompanyInteraction,
        LoginForm = VehicleInteraction,
        WaitForResult = ProgressInteraction,
        Company = CompanyInteraction,
        Driver = VehicleInteraction,
        Progress = ProgressInteraction,
    }
}
