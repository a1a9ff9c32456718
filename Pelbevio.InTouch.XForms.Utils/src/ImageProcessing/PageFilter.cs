/*
 * Holds a named set of numeric filter settings and turns them into one composed SkiaSharp color
 * filter. UpdateSettings replaces the stored settings and rebuilds ColorFilter from them. Reset
 * and Clone both go through UpdateSettings, passing the static DefaultSettings and the current
 * values respectively. ColorFilter stays null until UpdateSettings has run once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Utils.ImageProcessing
{
    public sealed class PageFilter : IPageFilter
    {
        // NOTE: Filtres should be supported by ImageFilters
        public const string BrightnessFilter = "BrightnessFilter";

        public const string ContrastFilter = "ContrastFilter";

        public const string SaturationFilter = "SaturationFilter";

        public const string RedFilter = "RedFilter";

        public const string GreenFilter = "GreenFilter";

        public const string BlueFilter = "BlueFilter";

        public const string PaperFilter = "PaperFilter";

        /// <summary>
        /// Keyed by filter name. Each value repeats the name, so CurrentSettings can hand back the
        /// same (name, value) tuples that UpdateSettings received.
        /// </summary>
        private Dictionary<string, (string, double)> InternalCurrentSettings { get; } = new Dictionary<string, (string, double)>();

        public SKColorFilter ColorFilter { get; private set; }

        #region Statics

        [ReadOnly(true)]
        public static List<string> Filters { get; } = new List<string>
        {
            BrightnessFilter,
            ContrastFilter,
            SaturationFilter,
            RedFilter,
            GreenFilter,
            BlueFilter,
            PaperFilter,
        };

        [ReadOnly(true)]
        public static List<(string, double)> DefaultSettings { get; } = new List<(string, double)>
        {
            (BrightnessFilter, 500),
            (ContrastFilter, 500),
            (SaturationFilter, 500),
            (RedFilter, 500),
            (GreenFilter, 500),
            (BlueFilter, 500),
            (PaperFilter, 0),
        };

        [ReadOnly(true)]
        public static List<(string, double)> AutoAdjustSettings { get; } = new List<(string, double)>
        {
            (BrightnessFilter, 650),
            (ContrastFilter, 550),
            (SaturationFilter, 450),
            (RedFilter, 500),
            (GreenFilter, 500),
            (BlueFilter, 500),
            (PaperFilter, 900),
        };
        #endregion

        [ReadOnly(true)]
        public IEnumerable<(string, double)> CurrentSettings => InternalCurrentSettings.Values;

        public void UpdateSettings(IEnumerable<(string, double)> settings)
        {
            // Settings are replaced wholesale. A duplicate name makes Dictionary.Add throw, and
            // leaving out any of the seven names used below throws KeyNotFoundException; in both
            // cases ColorFilter keeps its previous value. Unknown extra names are stored but play
            // no part in the filter.
            InternalCurrentSettings.Clear();

            foreach ((string key, double val) in settings)
            {
                InternalCurrentSettings.Add(key, (key, val));
            }

            // CreateCompose(outer, inner) applies inner first, so the finished chain runs channel
            // balance, then brightness, then paper, then contrast, and saturation last. Reordering
            // these calls changes the output colors.
            var cf = SKColorFilter.CreateCompose(
                ImageFilters.CreateBrightnessFilter(InternalCurrentSettings[BrightnessFilter].Item2),
                ImageFilters.CreateBalanceFilter(InternalCurrentSettings[RedFilter].Item2, InternalCurrentSettings[GreenFilter].Item2, InternalCurrentSettings[BlueFilter].Item2));

            cf = SKColorFilter.CreateCompose(ImageFilters.CreatePaperFilter(InternalCurrentSettings[PaperFilter].Item2), cf);

            cf = SKColorFilter.CreateCompose(ImageFilters.CreateContrastFilter(InternalCurrentSettings[ContrastFilter].Item2), cf);

            cf = SKColorFilter.CreateCompose(ImageFilters.CreateSaturationFilter(InternalCurrentSettings[SaturationFilter].Item2), cf);

            ColorFilter = cf;
        }

        public IPageFilter Clone()
        {
            var cloned = new PageFilter();
            // The copy gets its own dictionary and its own composed filter, built from the same
            // values.
            cloned.UpdateSettings(CurrentSettings);
            return cloned;
        }

        public void Reset()
        {
            UpdateSettings(PageFilter.DefaultSettings);
        }
    }
}
