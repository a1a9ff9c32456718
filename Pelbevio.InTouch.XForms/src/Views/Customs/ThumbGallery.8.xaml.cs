/*
 * Builds, in code, the view for one gallery thumbnail: a padded Frame whose size follows the
 * owning gallery's thumb size properties and whose taps go to the gallery's OnTapped handler. Five
 * multi-triggers pick the Frame's control template from the item's IsSynced, IsDownloadable,
 * IsDownloading and Thumbnail values. Brushes, converters and templates are looked up first in the
 * gallery's own resources, then in the application's resources.
 */
using FFImageLoading.Svg.Forms;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs;

public partial class ThumbGallery : Grid
{
    private sealed partial class ThumbTemplateLoader
    {
        internal object LoadDataTemplate()
        {
            var frame = new Frame();
            // The accent colour is read once here, so a later theme change does not update it; the
            // background uses a dynamic resource and does follow changes.
            frame.BorderColor = (Color)this.FindResource("Color.Accent");
            frame.HasShadow = false;
            frame.Padding = new Thickness(2d);
            frame.Margin = new Thickness(4d);
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Color.Background");
            // Binding to root rather than the item context lets every thumbnail resize together
            // when the gallery's request values change.
            frame.SetBinding(VisualElement.HeightRequestProperty, new Binding("ThumbHeightRequest", BindingMode.OneWay, source: root));
            frame.SetBinding(VisualElement.WidthRequestProperty, new Binding("ThumbWidthRequest", BindingMode.OneWay, source: root));
            frame.HorizontalOptions = LayoutOptions.Center;

            var tap = new TapGestureRecognizer();
            tap.Tapped += root.OnTapped;
            frame.GestureRecognizers.Add(tap);

            var nullConverter = (IValueConverter)this.FindResource("NullConverter");

            // Each pair of triggers differs in at least one condition: IsSynced, IsDownloadable,
            // IsDownloading, or the converted Thumbnail value. So for given item values no more
            // than one of the five sets a template.
            frame.Triggers.Add(CreateTrigger(
                "NotSynced",
                CreateCondition("IsSynced", "False"),
                CreateCondition("IsDownloadable", "False"),
                CreateCondition("IsDownloading", "False")));

            frame.Triggers.Add(CreateTrigger(
                "Downloadable",
                CreateCondition("IsSynced", "False"),
                CreateCondition("IsDownloadable", "True"),
                CreateCondition("IsDownloading", "False")));

            // The Thumbnail condition runs through NullConverter, so Missing and Synced are split
            // by that converter's output rather than by the image itself.
            frame.Triggers.Add(CreateTrigger(
                "Missing",
                CreateCondition("IsSynced", "True"),
                CreateCondition("IsDownloading", "False"),
                CreateCondition("Thumbnail", "True", nullConverter)));

            frame.Triggers.Add(CreateTrigger(
                "Downloading",
                CreateCondition("IsDownloading", "True")));

            frame.Triggers.Add(CreateTrigger(
                "Synced",
                CreateCondition("IsSynced", "True"),
                CreateCondition("IsDownloading", "False"),
                CreateCondition("Thumbnail", "False", nullConverter)));

            return frame;
        }

        private object FindResource(string key)
        {
            // Resources in root take priority over application resources with the same key.
            if (root?.Resources != null && root.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // The application dictionary is indexed directly, so nothing here handles a key that
            // neither dictionary holds.
            return Application.Current.Resources[key];
        }

        private static BindingCondition CreateCondition(string path, string value, IValueConverter converter = null)
        {
            return new BindingCondition
            {
                Binding = new Binding(path, converter: converter),
                Value = value,
            };
        }

        private static MultiTrigger CreateTrigger(string templateKey, params BindingCondition[] conditions)
        {
            var trigger = new MultiTrigger(typeof(Frame));
            foreach (var condition in conditions)
            {
                trigger.Conditions.Add(condition);
            }

            // A DynamicResource value makes the template resolve by key when the trigger applies,
            // so templates defined in resources can be swapped at runtime.
            trigger.Setters.Add(new Setter
            {
                Property = TemplatedView.ControlTemplateProperty,
                Value = new DynamicResource(templateKey),
            });

            return trigger;
        }
    }
}
