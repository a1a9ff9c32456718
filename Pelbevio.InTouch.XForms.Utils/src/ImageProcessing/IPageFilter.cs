/*
 * Describes a page filter that exposes a SkiaSharp color filter and name-value settings, which can
 * be updated, cloned and reset.
 */
namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    using System.Collections.Generic;
    using SkiaSharp;

    public interface IPageFilter
    {
        SKColorFilter ColorFilter { get; }

        IEnumerable<(string, double)> CurrentSettings { get; }

        void UpdateSettings(IEnumerable<(string, double)> settings);

        IPageFilter Clone();

        void Reset();
    }
}
