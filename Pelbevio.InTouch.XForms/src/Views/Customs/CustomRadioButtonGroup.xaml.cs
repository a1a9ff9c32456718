/*
 * Makes a FlexLayout of CustomRadioButton children act as a single-choice group keyed by button
 * text. A selection arrives either by setting SelectedItem, which finds the matching child and
 * routes it through OnCheckedChanged, or by a checked event passed straight to OnCheckedChanged.
 * That method unchecks the previous button, records and checks the new one, then writes its Text
 * back to SelectedItem.
 */
using System.Collections.Generic;
using Pelbevio.Mobile.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomRadioButtonGroup : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable<string>), typeof(CustomRadioButtonGroup));

        /// <summary>
        /// The binding is TwoWay so a selection made in the group is written back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(string), typeof(CustomRadioButtonGroup), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        public CustomRadioButtonGroup()
        {
            InitializeComponent();
        }

        public IEnumerable<string> ItemsSource
        {
            get => (IEnumerable<string>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string SelectedItem
        {
            get => (string)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private CustomRadioButton LastSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Only the first child whose Text equals SelectedItem is selected; a value matching no
        /// child leaves the current selection as it was.
        /// </summary>
        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CustomRadioButtonGroup customRadioGroup)
            {
                foreach (var item in customRadioGroup.Children)
                {
                    if (item is CustomRadioButton radioButton &&
                        radioButton.Text == customRadioGroup.SelectedItem)
                    {
                        customRadioGroup.OnCheckedChanged(radioButton, new ValueEventArgs<bool>(true));
                        break;
                    }
                }
            }
        }

        private void OnCheckedChanged(object sender, ValueEventArgs<bool> args)
        {
            // Only check events are acted on; a false value, as from unchecking the previous
            // button, is ignored.
            if (args.Value)
            {
                var currSelected = sender as CustomRadioButton;

                // This guard stops re-entry: writing SelectedItem below reaches this method again
                // with the same button, which already equals LastSelected.
                if (currSelected != null && currSelected != LastSelected)
                {
                    if (LastSelected != null)
                    {
                        LastSelected.IsChecked = false;
                    }

                    // LastSelected is set before IsChecked so any check event raised by that
                    // assignment hits the guard.
                    LastSelected = currSelected;

                    if (!currSelected.IsChecked)
                    {
                        currSelected.IsChecked = true;
                    }

                    SelectedItem = currSelected.Text;
                }
            }
        }
    }
}
