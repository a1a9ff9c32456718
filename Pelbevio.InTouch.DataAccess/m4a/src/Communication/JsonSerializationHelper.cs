/*
 * Converts the vehicle session between JSON text and objects. Reading goes through one shared
 * serializer whose converter creates this library's class wherever the session declares one of the
 * mapped interfaces; the objects are then linked to their parents. Writing is handed to the
 * service contracts' helper over a UTF-8 stream, and both directions work on IVehicleSession.
 */
namespace Pelbevio.InTouch.DataAccess.Communication
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Pelbevio.InTouch.DataAccess.Objects;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.Mobile.Contracts;

    /// <summary>
    /// Reads the vehicle session the server sends (and writes the one kept offline) as JSON text. The session is made of
    /// this library's objects, which the synchronization and the storage work on; what they lack comes as the service
    /// contracts' objects.
    /// </summary>
    internal static class JsonSerializationHelper
    {
        /// <summary>
        /// Built once and shared by every call, so each session is read with the same converters
        /// and default-value handling.
        /// </summary>
        private static readonly JsonSerializer serializer = CreateSerializer();

        public static IVehicleSession DeserializeSession(string json)
        {
            // The root is asked for as VehicleSession itself, a type the custom-creation map has
            // no key for; the map covers the members declared as interfaces.
            var session = serializer.Deserialize<VehicleSession>(new JsonTextReader(new StringReader(json)));
            // The JSON carries no back-references; empty input gives null.
            session?.UpdateParent();
            return session;
        }

        public static string SerializeSession(IVehicleSession session)
        {
            var stream = new MemoryStream();
            // Disposing the writer before the buffer is read flushes its pending text into the
            // stream; MemoryStream.ToArray still returns the bytes after the stream is closed.
            using (var writer = new StreamWriter(stream))
            {
                InTouchService.Contracts.Objects.JsonSerializationHelper.WriteSession(writer, session);
            }

            // StreamWriter writes UTF-8 without a byte-order mark by default, so decoding as UTF-8
            // gives the text with no leading mark.
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        private static JsonSerializer CreateSerializer()
        {
            var jsonSerializer = JsonSerializer.CreateDefault();
            // Converters are tried in the order they were added, so for a type both converters
            // accept, this library's object is the one created.
            jsonSerializer.Converters.Add(new DataAccessObjectsConverter());
            jsonSerializer.Converters.Add(new InTouchService.Contracts.Objects.InTouchDataModelConverter());
            // Populate gives a property missing from the JSON its DefaultValueAttribute value
            // instead of the type's default.
            jsonSerializer.DefaultValueHandling = DefaultValueHandling.Populate;
            return jsonSerializer;
        }

        /// <summary>Creates this library's object for each interface of the session it has one for.</summary>
        private sealed class DataAccessObjectsConverter : CustomCreationConverter<object>
        {
            private static readonly IDictionary<Type, Func<object>> Types = new Dictionary<Type, Func<object>>
            {
                { typeof(IVehicleSession), () => new VehicleSession() },
                { typeof(IDriver), () => new Driver() },
                { typeof(IVehicle), () => new Vehicle() },
                { typeof(ICompany), () => new Company() },
                { typeof(IMessage), () => new Message() },
                { typeof(ITour), () => new Tour() },
                { typeof(IStation), () => new Station() },
                { typeof(IPosition), () => new Position() },
                { typeof(IFile), () => new Objects.File() },
                { typeof(ITourExtraInfo), () => new TourExtraInfo() },
                { typeof(IStationExtraInfo), () => new StationExtraInfo() },
                { typeof(IWaypoint), () => new Waypoint() },
                { typeof(ILoadingUnit), () => new LoadingUnit() },
                { typeof(IReportValue), () => new ReportValue() },
                { typeof(IDetailXml), () => new DetailXmlObjects() },
                { typeof(IDetailXmlDynText), () => new DetailXmlDynTextObjects() },
                { typeof(IInTouchConfiguration), () => new InTouchConfiguration() },
                { typeof(IChecklist), () => new InTouchConfigurationChecklist() },
                { typeof(IChecklistItem), () => new InTouchConfigurationChecklistItem() },
                { typeof(IStationConfiguration), () => new StationConfiguration() },
                { typeof(IPushNotificationSettings), () => new PushNotificationSettings() },
            };

            /// <summary>
            /// Matches exact types only; a concrete class, or an interface not in the map, is left
            /// to the other converter or the default contract.
            /// </summary>
            public override bool CanConvert(Type objectType) => Types.ContainsKey(objectType);

            /// <summary>
            /// Reached only after CanConvert accepted the type, so the lookup always finds a
            /// factory; the base converter then fills the new object from the JSON.
            /// </summary>
            public override object Create(Type objectType) => Types[objectType]();
        }
    }
}
