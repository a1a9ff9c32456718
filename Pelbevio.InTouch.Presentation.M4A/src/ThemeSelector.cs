namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>The theme the driver chose in the options (kept as its number in the preferences).</summary>
    public enum ThemeSelector
    {
        Day,
        Night,
        Auto,
    }
}
