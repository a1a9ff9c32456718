/*
 * Holds one drawn stroke: its path, serialized as SVG path data through PathJsonConverter, plus
 * the brush or stamp used. Only these three attributed properties are serialized.
 */
using System;
using Newtonsoft.Json;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class DrawingContext : IDisposable
    {
        [JsonProperty]
        [JsonConverter(typeof(PathJsonConverter))]
        public SKPath Path { get; set; }

        [JsonProperty]
        public Brush Brush { get; set; }

        [JsonProperty]
        public Stamp Stamp { get; set; }

        /// <summary>
        /// Only the path is disposed; Brush and Stamp are left alone.
        /// </summary>
        public void Dispose()
        {
            Path?.Dispose();
        }
    }
}
