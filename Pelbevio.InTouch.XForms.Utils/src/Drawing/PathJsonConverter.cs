/*
 * Serializes SkiaSharp paths for Json.NET as SVG path data strings and parses them back.
 */
using System;
using Newtonsoft.Json;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    internal sealed class PathJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SKPath);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null becomes a new empty path rather than null.
            if (reader.TokenType == JsonToken.Null)
            {
                return new SKPath();
            }

            // Non-null tokens must be strings.
            return SKPath.ParseSvgPathData((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((SKPath)value).ToSvgPathData());
        }
    }
}
