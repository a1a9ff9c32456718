namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Provides strings in a specific locale format. It's separate from the localized resource provider. If your project is
    /// is not supporting multiple locales, there will be significant benefit in providing your own local string provider.
    /// </summary>
    public interface ILocalStringProvider
    {
        /// <summary>
        /// Gets the localized string that matches the specified key.
        /// </summary>
        /// <param name="stringType">Type of the string.</param>
        /// <returns>
        /// The localized string for the specified key. Or an empty string if the string could not be found.
        /// </returns>
        string GetString(StringType stringType);
    }
}
