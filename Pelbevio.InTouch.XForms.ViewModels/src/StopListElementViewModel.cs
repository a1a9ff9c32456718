/*
 * View model for one row of a stop list. UpdateAsync casts the incoming object to IStation, and
 * the Stop setter derives everything else from it: the caption, a description built from the
 * description lines, a station type icon and a status icon. The type icon is tinted with a group
 * color for loading and unloading stops. The status icon and its tint use the same precedence: a
 * reported problem first, then finished according to the context's StationStatusHelper, then any
 * status other than Reported. Every property is stored through the base class's SetValue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Xamarin.Forms;
using static Pelbevio.InTouch.XForms.Utils.Extensions.ImageResourceExtension;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class StopListElementViewModel : ViewModelBase, IStopListElementViewModel
    {
        /// <summary>
        /// Palette for loading and unloading groups. It is indexed by the stop's Group modulo its
        /// seven entries, so group 3 and group 10 both map to index 3, Orange.
        /// </summary>
        private static readonly Color[] stationGroupColors = new[]
        {
            Color.Blue,
            Color.Gray,
            Color.Green,
            Color.Orange,
            Color.Red,
            Color.FromRgb(162, 199, 99),
            Color.Fuchsia,
        };

        private IStation stop;
        private bool isSelected;
        private string caption;
        private string description;
        private ImageSource stationTypeImageSource;
        private ImageSource statusImageSource;

        public StopListElementViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        /// <inheritdoc/>
        public bool IsSelected
        {
            get => this.isSelected;
            set => this.SetValue(ref this.isSelected, value);
        }

        /// <inheritdoc/>
        public IStation Stop
        {
            get { return this.stop; }

            // Null is ignored, so the previous stop and all values derived from it stay in place
            // rather than being cleared.
            private set
            {
                if (value == null)
                {
                    return;
                }

                // The stop is stored first and then each derived property is recomputed from the
                // same value, so they always describe the stop held here.
                this.SetValue(ref this.stop, value);

                this.Caption = value.Caption;
                // A null line list gives an empty string. Otherwise the lines are joined with the
                // platform newline and the whole result is trimmed, so lines "A" and "B " become
                // "A", a newline, and "B".
                this.Description = value.DescLines != null ? string.Join(System.Environment.NewLine, value.DescLines).Trim() : string.Empty;
                this.StationTypeImageSource = GetStationTypeImageSource(value);
                this.StatusImageSource = this.GetStatusImageSource(value);
            }
        }

        /// <inheritdoc/>
        public string Caption
        {
            get { return this.caption; }
            private set { this.SetValue(ref this.caption, value); }
        }

        /// <inheritdoc/>
        public string Description
        {
            get { return this.description; }
            private set { this.SetValue(ref this.description, value); }
        }

        /// <inheritdoc/>
        public ImageSource StationTypeImageSource
        {
            get { return this.stationTypeImageSource; }
            private set { this.SetValue(ref this.stationTypeImageSource, value); }
        }

        /// <inheritdoc/>
        public ImageSource StatusImageSource
        {
            get { return this.statusImageSource; }
            private set { this.SetValue(ref this.statusImageSource, value); }
        }

        /// <inheritdoc />
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);
            // The `as` cast yields null for any data that is not an IStation, and the Stop setter
            // then returns without changing anything.
            this.Stop = data as IStation;
        }

        /// <summary>
        /// Gets group tinting color.
        /// </summary>
        /// <param name="stop">Station.</param>
        /// <returns>Color.</returns>
        internal static Color GetGroupTintColor(IStation stop)
        {
            // Gray is the tint for every type other than Loading and Unloading, such as Pause and
            // Waypoint.
            var tintColor = Color.Gray;
            switch (stop.Type)
            {
                case InTouchService.Contracts.StationType.Unloading:
                case InTouchService.Contracts.StationType.Loading:
                    // For example, Group 8 with seven colors gives index 1, Gray, the same as
                    // group 1.
                    tintColor = stationGroupColors[stop.Group % stationGroupColors.Length];
                    break;
            }

            return tintColor;
        }

        /// <summary>
        /// Returns White for a null stop. Otherwise the first matching rule wins, in the same order
        /// GetStatusImageSource uses, so each icon gets the tint of its own branch.
        /// </summary>
        internal Color GetStatusTintColor(IStation currentStop)
        {
            var tintColor = Color.White;
            if (currentStop != null)
            {
                // A reported problem outranks being finished, so a finished stop with a problem is
                // still red.
                if (currentStop.ProblemReported.GetValueOrDefault())
                {
                    tintColor = Color.FromHex("d50000");
                }
                else if (this.ViewModelContext.StationStatusHelper.IsFinished(currentStop))
                {
                    tintColor = Color.FromHex("0076d4");
                }
                else if (currentStop.Status != InTouchService.Contracts.StationStatus.Reported)
                {
                    tintColor = Color.FromHex("fec011");
                }
                else
                {
                    // This is the Reported-but-unfinished case. GetStatusImageSource returns no
                    // image here, so this tint is never applied to an icon.
                    tintColor = Color.White;
                }
            }

            return tintColor;
        }

        private static ImageSource GetStationTypeImageSource(IStation currentStop)
        {
            if (currentStop == null)
            {
                return null;
            }

            // Stays empty for any type without a case below, which makes the method return null
            // instead of loading a resource.
            var source = string.Empty;
            switch (currentStop.Type)
            {
                case InTouchService.Contracts.StationType.Unloading:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-unloading.svg";
                    break;
                case InTouchService.Contracts.StationType.Loading:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-loading.svg";
                    break;
                case InTouchService.Contracts.StationType.Pause:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-pause.svg";
                    break;
                case InTouchService.Contracts.StationType.Waypoint:
                    source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-stop-via.svg";
                    break;
            }

            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }

            // The resource name is resolved as an SVG and tinted with the group color from
            // GetGroupTintColor.
            return source.GetResource(
                tintColor: GetGroupTintColor(currentStop),
                imageResourceType: ImageResourceType.Svg);
        }

        private ImageSource GetStatusImageSource(IStation currentStop)
        {
            if (currentStop == null)
            {
                return null;
            }

            // Chosen with the same precedence as GetStatusTintColor, so the icon and its tint
            // always come from the same branch.
            string source;

            if (currentStop.ProblemReported.GetValueOrDefault())
            {
                source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-multiply-regular.svg";
            }
            else if (this.ViewModelContext.StationStatusHelper.IsFinished(currentStop))
            {
                source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-check-regular.svg";
            }
            else if (currentStop.Status != InTouchService.Contracts.StationStatus.Reported)
            {
                source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-arrow-right-regular.svg";
            }
            else
            {
                // A stop that is Reported, unfinished and has no problem gets no status icon; the
                // empty name makes the method return null below.
                source = string.Empty;
            }

            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }

            // The tint is recomputed from the same stop, so it lands on the branch that chose this
            // icon.
            return source.GetResource(
                tintColor: GetStatusTintColor(currentStop),
                imageResourceType: ImageResourceType.Svg);
        }
    }
}
