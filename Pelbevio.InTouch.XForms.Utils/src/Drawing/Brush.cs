/*
 * Brush wraps one SkiaSharp SKPaint and exposes its drawing settings as opt-in JSON properties,
 * most of them forwarding straight to Paint. MinStrokeWidth, MaxStrokeWidth and Blur live only on
 * the brush. Color and Alpha share Paint.Color: Color replaces the RGB channels and keeps the
 * current alpha, while Alpha changes only the alpha channel.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Brush
	{
		public SKPaint Paint { get; private set; } = new SKPaint();

		public Brush()
		{
			// Alpha is set before Color so that the Color setter applies 190 to black.
			Alpha = 190;
			Mode = DrawMode.Paint;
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
		}

		[JsonProperty]
		public string Id { get; set; }

		private DrawMode mode;
		/// <summary>
		/// Holds the alpha from just before entering Erase, and is cleared once Paint mode restores
		/// it.
		/// </summary>
		private byte? paintAlpha;
		[JsonProperty]
		public DrawMode Mode
		{
			get => mode;
			set
			{
				// Saving only on the transition into Erase keeps a second Erase assignment from
				// overwriting the saved alpha with the transparent colour's zero.
				if (value == DrawMode.Erase && mode != DrawMode.Erase)
				{
					paintAlpha = Alpha;
				}
				mode = value;
				// Erase overwrites the paint colour; switching back to Paint restores the previous
				// alpha, and the colour stays transparent until Color is set again.
				if (value == DrawMode.Erase)
				{
					Color = Color.Transparent;
				}
				else if (paintAlpha.HasValue)
				{
					Alpha = paintAlpha.Value;
					paintAlpha = null;
				}
			}
		}

		[JsonProperty]
		public float StrokeWidth
		{
			get => Paint.StrokeWidth;
			set => Paint.StrokeWidth = value;
		}
		
		[JsonProperty]
		public float MinStrokeWidth
		{
			get;
			set;
		}

		[JsonProperty]
		public float MaxStrokeWidth
		{
			get;
			set;
		}

		[JsonProperty]
		public SKPaintStyle Style
		{
			get => Paint.Style;
			set => Paint.Style = value;
		}

		[JsonProperty]
		public SKStrokeJoin StrokeJoin
		{
			get => Paint.StrokeJoin;
			set => Paint.StrokeJoin = value;
		}

		[JsonProperty]
		public SKStrokeCap StrokeCap
		{
			get => Paint.StrokeCap;
			set => Paint.StrokeCap = value;
		}

		[JsonProperty]
		public float StrokeMiter
		{
			get => Paint.StrokeMiter;
			set => Paint.StrokeMiter = value;
		}

		[JsonProperty]
		public bool IsAntialias
		{
			get => Paint.IsAntialias;
			set => Paint.IsAntialias = value;
		}

		[JsonProperty]
		public bool IsDither
		{
			get => Paint.IsDither;
			set => Paint.IsDither = value;
		}

		[JsonProperty]
		public SKFilterQuality FilterQuality
		{
			get => Paint.FilterQuality;
			set => Paint.FilterQuality = value;
		}

		[JsonProperty]
		[JsonConverter(typeof(ColorJsonConverter))]
		public Color Color
		{
			// The alpha is forced to 255 here, so Color carries only RGB and Alpha is serialized
			// on its own.
			get => (Mode == DrawMode.Erase) ? Color.Transparent : Paint.Color.WithAlpha(255).ToFormsColor();
			set
			{
				if (Mode == DrawMode.Erase)
				{
					Paint.Color = Color.Transparent.ToSKColor();
					return;
				}

				// With Alpha at 190, setting red gives an SKColor of (255, 0, 0, 190).
				Paint.Color = value.ToSKColor().WithAlpha(Alpha);
			}
		}
		
		[JsonProperty]
		public byte Alpha
		{
			get => Paint.Color.Alpha;
			set => Paint.Color = Paint.Color.WithAlpha(value);
		}

		[JsonProperty]
		public float Blur
		{
            get;
            set;
		}

		public Brush Clone()
		{
			// The initializer runs after the constructor's defaults. Paint is replaced by a clone
			// first, so the later setters write into the copy and leave the source untouched.
			return new Brush
            {
				Id = this.Id,
				Paint = Paint.Clone(),
				Alpha = Alpha,
				Mode = Mode,
				StrokeWidth = StrokeWidth,
				Style = Style,
				StrokeJoin = StrokeJoin,
				StrokeCap = StrokeCap,
				StrokeMiter = StrokeMiter,
				IsAntialias = IsAntialias,
				IsDither = IsDither,
				FilterQuality = FilterQuality,
				Color = Color,
				Blur = Blur,
				MinStrokeWidth = MinStrokeWidth,
				MaxStrokeWidth = MaxStrokeWidth
			};
		}
	}
}
