using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the status bar in the bottom of the application.
    /// </summary>
    public interface IStatusInteraction
    {
        /// <summary>
        /// Gets or sets the free text information.
        /// </summary>
        string Information { get; set; }

        /// <summary>
        /// Updates the gps state information.
        /// </summary>
        /// <param name="state">The current gps state.</param>
        void UpdateGpsInformation(GpsState state);

        /// <summary>
        /// Updates the driving state information
        /// </summary>
        /// <param name="drivingState">The driving state</param>
        void UpdateDrivingStateInformation(DrivingState drivingState);

        /// <summary>
        /// Updates the internet connection state information
        /// </summary>
        /// <param name="online">Wether there is an internet connection available.</param>
        void UpdateInternetConnectionStateInformation(bool online);

        /// <summary>
        /// Updates the login state information.
        /// </summary>
        /// <param name="state">The login state to be displayed.</param>
        void UpdateLoginState(LoginState state);

        /// <summary>
        /// Updates the login autostart state information.
        /// </summary>
        /// <param name="applicationAutostart">Value indicating whether the application starts on system boot</param>
        void UpdateAutostartState(bool applicationAutostart);
    }
}
