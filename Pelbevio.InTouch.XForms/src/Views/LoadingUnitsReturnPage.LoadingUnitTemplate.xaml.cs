/*
 * Builds the list item template for returning loading units in code: each item is a grid with the
 * quantity and description on its top row and two numeric entry sections beneath, bound to Given
 * and Taken. CreateLoadingUnitTemplate places both sections through CreateCountSection, which gets
 * its converter by key through FindStaticResource. Colors and font sizes are set as dynamic
 * resources, so they follow later changes to those resource keys.
 */
using Pelbevio.InTouch.XForms.Extensions;
using Pelbevio.InTouch.XForms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    public partial class LoadingUnitsReturnPage : ContentPage
    {
        private DataTemplate CreateLoadingUnitTemplate()
        {
            // The lambda builds a fresh grid each time the template creates content, so no view is
            // shared between items.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(5d) };
                // Column 0 sizes to the quantity text and column 1 takes the remaining width; the
                // two Star rows split leftover height equally.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var quantityLabel = new Label();
                Grid.SetColumn(quantityLabel, 0);
                Grid.SetRow(quantityLabel, 0);
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", BindingMode.OneWay));
                quantityLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Primary");
                quantityLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Medium");
                grid.Children.Add(quantityLabel);

                var descriptionLabel = new Label();
                Grid.SetColumn(descriptionLabel, 1);
                Grid.SetRow(descriptionLabel, 0);
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description", BindingMode.OneWay));
                descriptionLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Primary");
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Medium");
                grid.Children.Add(descriptionLabel);

                // Rows 1 and 2 match the Star rows above, and each section spans both columns.
                grid.Children.Add(this.CreateCountSection(1, "LoadingUnitReturn_Deliver", "Given"));
                grid.Children.Add(this.CreateCountSection(2, "LoadingUnitReturn_Return", "Taken"));

                return grid;
            });
        }

        private StackLayout CreateCountSection(int row, string captionKey, string path)
        {
            var section = new StackLayout();
            Grid.SetColumn(section, 0);
            Grid.SetRow(section, row);
            Grid.SetColumnSpan(section, 2);

            var caption = new Label();
            // The caption is translated once, as a plain string, so it is not re-evaluated
            // afterwards.
            caption.Text = (string)((IMarkupExtension)new TranslateExtension { Text = captionKey }).ProvideValue(null);
            caption.SetDynamicResource(Label.TextColorProperty, "Color.Text.Secondary");
            caption.SetDynamicResource(Label.FontSizeProperty, "FontSize.Micro");
            section.Children.Add(caption);

            var entry = new Entry();
            // If the key is missing or the value is not a converter, this is null and the binding
            // passes values through unconverted.
            var converter = this.FindStaticResource("NumberToStringConverter") as IValueConverter;
            // TwoWay writes typed text back to the item's Given or Taken property through the
            // converter.
            entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay, converter));
            entry.Keyboard = Keyboard.Numeric;
            entry.SetDynamicResource(Entry.TextColorProperty, "Color.Text.Primary");
            entry.SetDynamicResource(Entry.FontSizeProperty, "FontSize.Medium");
            section.Children.Add(entry);

            return section;
        }

        private object FindStaticResource(string key)
        {
            // Page resources are checked first, so a page entry with the same key shadows the
            // application's.
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
