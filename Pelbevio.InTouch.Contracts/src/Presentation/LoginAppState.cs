namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Comprehends state of the application, if it would be verified incomplete or would have values.
    /// </summary>
    public enum LoginAppState
    {
        /// <summary>
        /// Company not verified state.
        /// </summary>
        CompanyNotVerified,

        /// <summary>
        /// Company verified state.
        /// </summary>
        CompanyVerified,

        /// <summary>
        /// Driver verified state.
        /// </summary>
        DriverVerified,
        Initial = CompanyNotVerified,
        CompanyDataProvided = CompanyVerified,
        VehicleDataProvided = DriverVerified,
    }
}
