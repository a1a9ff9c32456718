/*
 * Writes preferences of five types under one data folder, removes one key, then reads everything
 * back after pointing INTOUCH_DATA_DIR at another folder and back again. The miss in the other
 * folder shows that each read goes to the folder named by the variable at call time. The previous
 * variable is restored and the folder deleted in finally.
 */
using System;
using System.IO;
using Pelbevio.Mobile.Common;
using Xunit;

namespace InTouch.Tests.Common
{
    public class AppPreferencesTests
    {
        [Fact]
        public void ValuesAreReadBackFromTheDataFolder()
        {
            var previous = Environment.GetEnvironmentVariable("INTOUCH_DATA_DIR");
            var folder = Path.Combine(Path.GetTempPath(), "intouch-prefs-" + Guid.NewGuid().ToString("N"));
            // Kind is Utc so the read-back can check that the kind survives along with the ticks.
            var when = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc);
            try
            {
                Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", folder);
                AppPreferences.Save("url", "http://127.0.0.1:5000/api/v1");
                AppPreferences.Save("company", 4711);
                AppPreferences.Save("dark", true);
                AppPreferences.Save("synch", when);
                AppPreferences.Save("width", 12.5f);
                AppPreferences.Save("gone", 1);
                AppPreferences.Remove("gone");

                // Another folder is another app installation: nothing is kept in memory.
                Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", folder + "-other");
                // The other folder holds nothing, so the default -1 comes back.
                Assert.Equal(-1, AppPreferences.Get("company", -1));

                Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", folder);
                Assert.Equal("http://127.0.0.1:5000/api/v1", AppPreferences.Get("url", (string)null));
                Assert.Equal(4711, AppPreferences.Get("company", -1));
                Assert.True(AppPreferences.Get("dark", false));
                var synch = AppPreferences.Get("synch", DateTime.MinValue);
                // Value and Kind are compared as one tuple because DateTime equality ignores Kind.
                Assert.Equal((when, DateTimeKind.Utc), (synch, synch.Kind));
                Assert.Equal(12.5f, AppPreferences.Get("width", 0f));
                Assert.False(AppPreferences.ContainsKey("gone"));
                // A removed key reads as absent and yields the default.
                Assert.Equal(-1, AppPreferences.Get("gone", -1));
            }
            finally
            {
                Environment.SetEnvironmentVariable("INTOUCH_DATA_DIR", previous);
                Directory.Delete(folder, true);
            }
        }
    }
}
