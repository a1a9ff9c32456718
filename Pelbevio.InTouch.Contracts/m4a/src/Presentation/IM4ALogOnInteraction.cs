using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the logon dialog.
    /// </summary>
    public interface IM4ALogOnInteraction
    {
        /// <summary>
        /// Fired when the user requests a logon.
        /// </summary>
        event EventHandler<M4ALogOnEventArgs> LogOnRequest;

        /// <summary>
        /// Fired when the company upload should be done.
        /// </summary>
        event EventHandler<M4ALogOnEventArgs> CompanyCheckRequest;

        /// <summary>
        /// Fired when the user requests to change the company information.
        /// </summary>
        event EventHandler<M4ALogOnEventArgs> BackToCompanyRequest;

        /// <summary>
        /// Fired when the user asks to exit.
        /// </summary>
        event EventHandler ExitRequest;

        /// <summary>
        /// Gets or sets wether is the change of company allowed.
        /// </summary>
        bool CompanyChangeAllowed { get; set; }

        /// <summary>
        /// Sets the login information. Has to be called before showing the dialog to get prefilled values.
        /// </summary>
        /// <param name="companyId">The company id.</param>
        /// <param name="companyPin">The company pin.</param>
        /// <param name="vehicleId">The vehicle id.</param>
        /// <param name="driverId">The driver id.</param>
        /// <param name="vehiclePin">The vehicle pin.</param>
        void SetLoginData(string companyId, string companyPin, string vehicleId, string driverId, string vehiclePin);

        /// <summary>
        /// Shows the specific subinteraction as active.
        /// </summary>
        /// <param name="interaction">The subinteraction to show.</param>
        void ShowSubinteraction(LoginSubInteraction interaction);

        /// <summary>
        /// Shows an error state. Still fields are editable.
        /// </summary>
        /// <param name="error">The error that occurred.</param>
        void ShowErrorState(LogOnResult error);
    }
}
