namespace Pelbevio.InTouch.DataAccess.Communication
{
    using System.IO;
    using Newtonsoft.Json;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

    /// <summary>
    /// Reads the vehicle session the server sends as JSON text, with the service contracts' converter.
    /// </summary>
    internal static class JsonSerializationHelper
    {
        public static IVehicleSession DeserializeSession(string json)
        {
            return InTouchService.Contracts.Objects.JsonSerializationHelper.DeserializeSession(new JsonTextReader(new StringReader(json)));
        }
    }
}
