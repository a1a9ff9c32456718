/*
 * A content page built from compiled XAML, plus a builder for list rows that show a loading unit's
 * quantity and description and let the user edit its given and taken counts.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels.Orders.LoadingUnits;
using Pelbevio.InTouch.XForms.ViewModels.Page.Orders.LoadingUnits;
using Pelbevio.InTouch.XForms.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingUnitsReturnPage : ContentPage
    {
        public LoadingUnitsReturnPage()
        {
            // Loads the page's compiled XAML; controls declared there exist only after this call.
            InitializeComponent();
        }

        private static DataTemplate CreateLoadingUnitTemplate()
        {
            // The factory runs once per created cell, so each row gets its own labels, entries and
            // grid.
            return new DataTemplate(() =>
            {
                var quantityLabel = new Label();
                quantityLabel.SetBinding(Label.TextProperty, nameof(ILoadingUnitViewModel.Quantity));

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, nameof(ILoadingUnitViewModel.Description));

                var givenEntry = new Entry { Keyboard = Keyboard.Numeric };
                // Two-way binding writes text typed into the entry back to the item's Given
                // property.
                givenEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ILoadingUnitViewModel.Given), BindingMode.TwoWay));

                var takenEntry = new Entry { Keyboard = Keyboard.Numeric };
                takenEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ILoadingUnitViewModel.Taken), BindingMode.TwoWay));

                // The star column gives the description the leftover width; the other three
                // columns size to their content.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                    },
                };

                // Every control sits in row 0, in columns 0 to 3, left to right.
                grid.Children.Add(quantityLabel, 0, 0);
                grid.Children.Add(descriptionLabel, 1, 0);
                grid.Children.Add(givenEntry, 2, 0);
                grid.Children.Add(takenEntry, 3, 0);

                return new ViewCell { View = grid };
            });
        }
    }
}
