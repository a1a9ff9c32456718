namespace Pelbevio.InTouch.DataAccess.Communication
{
    using System.IO;
    using Newtonsoft.Json;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

    /// <summary>
    /// Reads the vehicle session the server sends (and writes the one kept offline) as JSON text, with the service contracts' converter.
    /// </summary>
    internal static class JsonSerializationHelper
    {
        public static IVehicleSession DeserializeSession(string json)
        {
            return InTouchService.Contracts.Objects.JsonSerializationHelper.DeserializeSession(new JsonTextReader(new StringReader(json)));
        }

        public static string SerializeSession(IVehicleSession session)
        {
            var stream = new MemoryStream();
            using (var writer = new StreamWriter(stream))
            {
                InTouchService.Contracts.Objects.JsonSerializationHelper.WriteSession(writer, session);
            }

            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
