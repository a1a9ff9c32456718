using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Provides local strings to be displayed or used.
    /// </summary>
    public interface ILocalStringProvider
    {
        /// <summary>
        /// Gets the local string for a given string type.
        /// </summary>
        /// <param name="stringType">The type of local string to be fetched.</param>
        /// <returns>The requested local string.</returns>
        string GetString(StringType stringType);

        /// <summary>
        /// Gets the local string for a given station type.
        /// </summary>
        /// <param name="stationType">The station type to be fetched.</param>
        /// <returns>The requested string.</returns>
        string GetStationType(StationType stationType);
    }
}
