// Stand-in for the parts of Android that the M4A app's forms (messages, settings, checklists, signature) need
// from the layout inflater and graphics: each inflated view gets OnFinishInflate once its children are added, a
// match_parent side takes the display's size (there is no layout pass), framework ids (@android:id/…) and the
// framework's one-line list item; bitmaps hold ARGB pixels, a canvas draws a path's strokes into them and a
// bitmap compresses to PNG or JPEG (encoded by SkiaSharp, served). Nothing is shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using SkiaSharp;

namespace Android.Views
{
    public partial class View
    {
        /// <summary>The inflater calls it once the view's children are added, as Android does.</summary>
        internal void FinishInflate() => OnFinishInflate();

        /// <summary>The views added to this one, in their order.</summary>
        internal List<View> Children => children;
    }

    public partial class ViewGroup
    {
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;
    }

    public partial class LayoutInflater
    {
        /// <summary>The value of a view id: the app's (@+id/Name) or the framework's (@android:id/list).</summary>
        private static int IdValue(string id, Type ids)
        {
            var name = id.Substring(id.IndexOf('/') + 1);
            return id.StartsWith("@android:id/", StringComparison.Ordinal)
                ? (int)typeof(Android.Resource.Id).GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null)
                : (int)ids.GetField(name).GetValue(null);
        }

        /// <summary>A match_parent side is the display's (as the first layout pass makes it).</summary>
        private void ApplySize(View view, System.Xml.Linq.XElement element)
        {
            var metrics = context.Resources.DisplayMetrics;
            if ((string)element.Attribute(System.Xml.Linq.XName.Get("layout_width", AndroidNs)) == "match_parent")
                view.Width = metrics.WidthPixels;
            if ((string)element.Attribute(System.Xml.Linq.XName.Get("layout_height", AndroidNs)) == "match_parent")
                view.Height = metrics.HeightPixels;
        }

        /// <summary>The framework's layouts the app inflates: simple_list_item_1 is a text view text1.</summary>
        private View FrameworkLayout(int resource) =>
            resource == Android.Resource.Layout.SimpleListItem1 ? new TextView(context) { Id = Android.Resource.Id.Text1 } : null;
    }
}

namespace Android.Graphics
{
    public sealed partial class Bitmap
    {
        private int[] pixels;

        /// <summary>The ARGB pixels, row by row; transparent until drawn on.</summary>
        internal int[] Pixels => pixels ??= new int[Width * Height];

        /// <summary>Draws the path's lines (each sub-path from its MoveTo) with round ends, the stroke's width wide.</summary>
        internal void DrawPath(Path path, int color, float strokeWidth)
        {
            var radius = Math.Max(strokeWidth / 2, 0.5f);
            for (int i = 0; i < path.Points.Count; i++)
            {
                var from = path.Starts.Contains(i) || i == 0 ? path.Points[i] : path.Points[i - 1];
                var to = path.Points[i];
                var steps = (int)Math.Ceiling(Math.Max(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y)) * 2) + 1;
                for (int s = 0; s <= steps; s++)
                    Dot(from.X + (to.X - from.X) * s / steps, from.Y + (to.Y - from.Y) * s / steps, radius, color);
            }
        }

        private void Dot(float x, float y, float radius, int color)
        {
            for (int py = (int)Math.Max(0, y - radius); py <= Math.Min(Height - 1, y + radius); py++)
            {
                for (int px = (int)Math.Max(0, x - radius); px <= Math.Min(Width - 1, x + radius); px++)
                {
                    if ((px - x) * (px - x) + (py - y) * (py - y) <= radius * radius)
                        Pixels[py * Width + px] = color;
                }
            }
        }

        /// <summary>The pixels as an image of the format (PNG, JPEG, WebP), encoded by SkiaSharp.</summary>
        private bool Encode(CompressFormat format, int quality, Stream stream)
        {
            using (var bitmap = new SKBitmap(new SKImageInfo(Width, Height, SKColorType.Bgra8888, SKAlphaType.Unpremul)))
            {
                Marshal.Copy(Pixels, 0, bitmap.GetPixels(), Pixels.Length);
                var skiaFormat = format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Webp;
                return bitmap.Encode(stream, skiaFormat, quality);
            }
        }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        private readonly List<Java.Lang.Object> shownPopups = new List<Java.Lang.Object>();

        /// <summary>The popup menus and picker dialogs the activity shows now (newest last), where a test or person picks.</summary>
        public IReadOnlyList<Java.Lang.Object> Popups => shownPopups.ToArray();

        /// <summary>A popup or picker of the context (its activity) is shown or closed; gives whether it shows.</summary>
        internal static bool ShowPopup(Context context, Java.Lang.Object popup, bool show)
        {
            if (context is Activity activity)
            {
                activity.shownPopups.Remove(popup);
                if (show)
                    activity.shownPopups.Add(popup);
            }

            return show;
        }
    }
}
