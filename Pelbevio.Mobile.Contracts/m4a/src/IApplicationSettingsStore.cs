namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// The app's own settings that outlive the process (for example the GPS's report time and interval), by key.
    /// </summary>
    public interface IApplicationSettingsStore
    {
        string GetString(string key, string defaultValue = null);

        double GetDouble(string key, double defaultValue);

        void PutString(string key, string value, bool commit);

        void PutInt(string key, int value, bool commit);

        void DeleteAttribute(string key);
    }
}
