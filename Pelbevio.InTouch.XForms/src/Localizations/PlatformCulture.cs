namespace Pelbevio.InTouch.XForms.Localizations
{
    /// <summary>
    /// A platform locale name such as "gsw-CH", whose language code is the part before the first
    /// dash ("gsw").
    /// </summary>
    public sealed class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            var dash = platformCultureString.IndexOf('-');
            this.LanguageCode = dash > 0 ? platformCultureString.Substring(0, dash) : platformCultureString;
        }

        public string LanguageCode { get; }
    }
}
