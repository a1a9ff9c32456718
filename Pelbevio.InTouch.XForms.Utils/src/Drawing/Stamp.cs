/*
 * A brush variant for stamped marks, with defaults set in the constructor and extra serialized
 * Sign, TextSize and Size properties.
 */
using Newtonsoft.Json;
using SkiaSharp;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class Stamp : Brush
    {
        public Stamp()
        {
            Alpha = 255;
            Mode = DrawMode.Paint;
            // For a stamped stroke, Erase on SketchPage adds 0.75 of this width to the hit reach,
            // so the default of 4 adds 3 before scaling.
            StrokeWidth = 4;
            Color = Color.Black;
            Style = SKPaintStyle.Stroke;
            StrokeJoin = SKStrokeJoin.Round;
            StrokeCap = SKStrokeCap.Round;
            StrokeMiter = 2;
            IsAntialias = true;
            IsDither = true;
            FilterQuality = SKFilterQuality.High;
            Blur = 0;
            TextSize = 30;

            Size = 30;
        }

        [JsonProperty]
        public string Sign { get; set; }

        [JsonProperty]
        public float TextSize { get; set; }

        [JsonProperty]
        public float Size { get; set; }
    }
}
