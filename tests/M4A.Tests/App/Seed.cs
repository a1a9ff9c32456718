using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace M4A.Tests.App
{
    /// <summary>The server replacement's seed with a test's changes, in a file of its own.</summary>
    internal static class Seed
    {
        public static string With(Action<JObject> change)
        {
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            change(seed);
            var path = Path.GetTempFileName();
            File.WriteAllText(path, seed.ToString());
            return path;
        }

        public static JObject Configuration(JObject seed) => (JObject)seed["Companies"][0]["Configuration"];
    }
}
