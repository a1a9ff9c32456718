namespace Pelbevio.Mobile.Forms.Service
{
    using Android.Content;
    using Pelbevio.Mobile.Contracts;

    /// <summary>
    /// The app's own settings that outlive its process (the GPS's report time and interval), kept in a private shared
    /// preferences file of the app.
    /// </summary>
    public class M4AApplicationSettingsStore : IApplicationSettingsStore
    {
        private const string PreferencesName = "ApplicationSettings";

        private readonly ISharedPreferences preferences;

        public M4AApplicationSettingsStore(Context context)
        {
            this.preferences = context.GetSharedPreferences(PreferencesName, FileCreationMode.Private);
        }

        public string GetString(string key, string defaultValue = null)
        {
            return this.preferences.GetString(key, defaultValue);
        }

        /// <summary>
        /// A number stored with PutInt.
        /// </summary>
        public double GetDouble(string key, double defaultValue)
        {
            return this.preferences.Contains(key) ? this.preferences.GetInt(key, 0) : defaultValue;
        }

        public void PutString(string key, string value, bool commit)
        {
            this.Save(this.preferences.Edit().PutString(key, value), commit);
        }

        public void PutInt(string key, int value, bool commit)
        {
            this.Save(this.preferences.Edit().PutInt(key, value), commit);
        }

        public void DeleteAttribute(string key)
        {
            this.preferences.Edit().Remove(key).Apply();
        }

        /// <summary>
        /// Commit writes before it returns; otherwise the change is applied in the background.
        /// </summary>
        private void Save(ISharedPreferencesEditor editor, bool commit)
        {
            if (commit)
            {
                editor.Commit();
            }
            else
            {
                editor.Apply();
            }
        }
    }
}
