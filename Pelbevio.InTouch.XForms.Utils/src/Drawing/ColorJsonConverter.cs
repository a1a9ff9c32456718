/*
 * Serializes Xamarin.Forms colors for Json.NET as hex strings and reads them back.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    internal sealed class ColorJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Color);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null comes back as white rather than as null or the default color.
            if (reader.TokenType == JsonToken.Null)
            {
                return Color.White;
            }

            // Any non-null token is cast to string, so the JSON must hold a hex string.
            return Color.FromHex((string)reader.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Color)value).ToHex());
        }
    }
}
