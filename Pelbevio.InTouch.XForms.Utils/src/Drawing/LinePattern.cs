/*
 * Describes a line pattern by brush, padding and gap, and can make a copy of itself.
 */
using System;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Drawing
{
    public sealed class LinePattern : IDisposable
    {
        public string Id { get; set; }
        
        public Brush Brush { get; set; }

        public Thickness Padding { get; set; }

        public float Gap { get; set; }

        public LinePattern Clone()
        {
            // The copy gets its own brush from Brush.Clone; Padding, a struct, is copied by value.
            return new LinePattern()
            {
                Id = Id,
                Brush = Brush.Clone(),
                Padding = Padding,
                Gap = Gap,
            };
        }

        public void Dispose()
        {
            // Dispose only drops the brush reference.
            Brush = null;
        }
    }
}
