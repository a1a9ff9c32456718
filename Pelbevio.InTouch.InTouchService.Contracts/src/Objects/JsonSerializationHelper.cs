/*
 * Reads and writes a whole vehicle session as JSON through one serializer shared by both methods.
 * The static constructor configures that serializer once, adding the data model converter so that
 * interface-typed properties receive concrete objects.
 */
using System.IO;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    public static class JsonSerializationHelper
    {
        private static readonly InTouchDataModelConverter inTouchDataModelConverter;
        private static readonly JsonSerializer jsonSerializer;

        public static IVehicleSession DeserializeSession(JsonTextReader jsonReader)
        {
            VehicleSession session = jsonSerializer.Deserialize<VehicleSession>(jsonReader);
            // UpdateParent runs on the freshly read session and is skipped when the reader yields
            // null, which is then returned unchanged.
            session?.UpdateParent();
            return session;
        }

        public static void WriteSession(StreamWriter writer, IVehicleSession session)
        {
            jsonSerializer.Serialize(writer, session);
        }

        static JsonSerializationHelper()
        {
            inTouchDataModelConverter = new InTouchDataModelConverter();
            jsonSerializer = JsonSerializer.CreateDefault();
            jsonSerializer.Converters.Add(inTouchDataModelConverter);
            // On reading, members absent from the JSON take their DefaultValue attribute value. On
            // writing, default values are still emitted.
            jsonSerializer.DefaultValueHandling = DefaultValueHandling.Populate;
        }
    }
}
