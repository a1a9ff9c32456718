/*
 * Packs outgoing payloads and unpacks downloaded sessions for CommunicationService. Compress
 * XML-serializes any object and gzips it, while ParseSession gunzips JSON into a vehicle session
 * and stamps local identifiers on it. The two directions use different formats: XML going out,
 * JSON coming in.
 */
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.Mobile.Common.Utils;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    internal static class CommunicationUtils
    {
        internal static byte[] Compress(object toCompress)
        {
            // The serializer is built for the argument's runtime type, so that type must be
            // XML-serializable, such as the List<string> of GPS lines.
            var serializer = new XmlSerializer(toCompress.GetType());
            using (MemoryStream originalS = new MemoryStream())
            {
                serializer.Serialize(originalS, toCompress);
                using (MemoryStream compressedS = new MemoryStream())
                {
                    using (var customGzipStream = new CustomGZipStream(compressedS, CompressionMode.Compress))
                    {
                        customGzipStream.Write(originalS.ToArray(), 0, originalS.ToArray().Length);
                        customGzipStream.Flush();
                    }
                    // Read only after the compression stream's using block has ended, so whatever
                    // that stream writes when disposed is included.
                    return compressedS.ToArray();
                }
            }
        }

        internal static IVehicleSession ParseSession(byte[] compressedSession, string sessionId, int modificationCounter)
        {
            if (compressedSession == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream(compressedSession))
            using (GZipStream deflatedStream = new GZipStream(stream, CompressionMode.Decompress))
            using (var streamReader = new StreamReader(deflatedStream))
            using (var vehicleSessionReader = new JsonTextReader(streamReader))
            {
                // The fields are overwritten only when deserialization yields a session. Both the
                // session and its vehicle get the counter the caller requested, which
                // DataDownloader later reads back from the vehicle.
                var session = JsonSerializationHelper.DeserializeSession(vehicleSessionReader);
                if (session != null)
                {
                    session.SessionId = sessionId;
                    session.ModificationCounter = modificationCounter;
                    session.Vehicle.ModificationCounter = modificationCounter;
                }

                return session;
            }
        }
    }
}
