using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Pelbevio.Mobile.Common
{
    /// <summary>
    /// App-wide settings under opaque keys, kept in a JSON file so a value survives a restart of the
    /// app. The folder is INTOUCH_DATA_DIR when set, otherwise InTouch in the local application data.
    /// Every call reads the file, so all callers see the same values.
    /// </summary>
    public static class AppPreferences
    {
        private static readonly object sync = new object();

        private static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("INTOUCH_DATA_DIR");
                if (string.IsNullOrWhiteSpace(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InTouch");
                }

                return Path.Combine(folder, "preferences.json");
            }
        }

        public static T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                return Load().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
            }
        }

        /// <summary>
        /// A null value removes the key, so a later Get returns its default.
        /// </summary>
        public static void Save<T>(string key, T value)
        {
            Update(values =>
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = JToken.FromObject(value);
                }
            });
        }

        public static void Remove(string key)
        {
            Update(values => values.Remove(key));
        }

        public static bool ContainsKey(string key)
        {
            lock (sync)
            {
                return Load().ContainsKey(key);
            }
        }

        private static JObject Load()
        {
            var path = FilePath;
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        /// <summary>
        /// Writes a temporary file and moves it over the old one, so a crash while writing never
        /// leaves a half-written file behind.
        /// </summary>
        private static void Update(Action<JObject> change)
        {
            lock (sync)
            {
                var values = Load();
                change(values);
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path + ".tmp", values.ToString());
                File.Move(path + ".tmp", path, true);
            }
        }
    }
}
