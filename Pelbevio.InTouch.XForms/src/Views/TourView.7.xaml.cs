/*
 * Declares a XAML-backed content view for a tour. It holds a private object-array bindable
 * property and a factory for stop-row templates whose bindings target IStopListElementViewModel
 * properties.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Services;
using Pelbevio.InTouch.XForms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourView : ContentView
    {
        /// <summary>
        /// Registered as "ParentValues" with TourView as owner. Being private, it can only be read
        /// or set through GetValue/SetValue inside this class.
        /// </summary>
        private readonly static BindableProperty ParentValuesProperty = BindableProperty.Create("ParentValues", typeof(object[]), typeof(TourView));

        private double maxEntryHeight;

        public TourView()
        {
            // Loads the compiled XAML. Elements named in the markup are usable only after this
            // call.
            InitializeComponent();
        }

        private static DataTemplate CreateStopTemplate()
        {
            return new DataTemplate(() =>
            {
                // Each invocation builds a fresh grid. The two images sit in the auto-width outer
                // columns and span both rows, while caption over description fills the star column
                // between them.
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var statusImage = new Image();
                // Binding paths are taken with nameof, so renaming a view-model property keeps
                // them in step.
                statusImage.SetBinding(Image.SourceProperty, nameof(IStopListElementViewModel.StatusImageSource));
                grid.Children.Add(statusImage, 0, 0);
                Grid.SetRowSpan(statusImage, 2);

                var captionLabel = new Label();
                captionLabel.SetBinding(Label.TextProperty, nameof(IStopListElementViewModel.Caption));
                grid.Children.Add(captionLabel, 1, 0);

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, nameof(IStopListElementViewModel.Description));
                grid.Children.Add(descriptionLabel, 1, 1);

                var stationTypeImage = new Image();
                stationTypeImage.SetBinding(Image.SourceProperty, nameof(IStopListElementViewModel.StationTypeImageSource));
                grid.Children.Add(stationTypeImage, 2, 0);
                Grid.SetRowSpan(stationTypeImage, 2);

                return grid;
            });
        }
    }
}
