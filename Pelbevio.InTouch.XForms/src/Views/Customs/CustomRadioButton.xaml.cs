/*
 * Makes a Grid act as a radio button whose checkmark fades and scales in or out as IsChecked
 * changes. Both the property-changed callback and the IsChecked setter call UpdateState. When the
 * button becomes checked and its direct parent is a CustomRadioButtonGroup, UpdateState writes
 * this button's Text into the group's SelectedItem. A tap can only check the button, never uncheck
 * it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.AppResources;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomRadioButton : Grid
    {
        /// <summary>
        /// Two-way by default, so a binding source sees checks made by tapping.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(
                nameof(IsChecked), typeof(bool), typeof(CustomRadioButton), false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnCheckedChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                nameof(Text), typeof(string), typeof(CustomRadioButton), string.Empty,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnTextChanged);

        public CustomRadioButton()
        {
            this.InitializeComponent();
            // Applies the default false state, so the checkmark starts at zero opacity and zero
            // scale.
            this.UpdateState(this.IsChecked);
            this.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => this.OnTapped())
            });
        }

        public bool IsChecked
        {
            get => (bool)this.GetValue(CustomRadioButton.IsCheckedProperty);
            set
            {
                this.SetValue(CustomRadioButton.IsCheckedProperty, (bool)value);
                // Runs even when the value is unchanged, because the propertyChanged callback
                // fires only on an actual change.
                this.UpdateState(this.IsChecked);
            }
        }

        public string Text
        {
            get => (string)this.GetValue(CustomRadioButton.TextProperty);
            set
            {
                this.SetValue(CustomRadioButton.TextProperty, (string)value);
            }
        }

        private static void OnCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CustomRadioButton)?.UpdateState((bool)newValue);
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioButton = bindable as CustomRadioButton;
            if (radioButton != null)
            {
                radioButton.Label.Text = newValue as string;
                // Null, empty or whitespace-only text hides the label, so " " leaves it invisible.
                radioButton.Label.IsVisible = !string.IsNullOrWhiteSpace(radioButton.Label.Text);
            }
        }

        private void OnTapped()
        {
            // Tapping an already checked button does nothing.
            if (!this.IsChecked)
            {
                this.IsChecked = true;
            }
        }

        private void UpdateState(bool value)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                // The same 0 or 1 target is used for both opacity and scale: checked fades to 1
                // over 100 ms and scales to 1 over 50 ms with CubicOut, and unchecked goes to 0
                // with CubicIn.
                int opacityTarget = 1;
                Easing easing = Easing.CubicOut;
                if (!value)
                {
                    opacityTarget = 0;
                    easing = Easing.CubicIn;
                }
                this.RadioButtonCheckmark.FadeTo(opacityTarget, 100, easing);
                this.RadioButtonCheckmark.ScaleTo(opacityTarget, 50, easing);
                if (value)
                {
                    // The group is identified by Text, so two buttons with equal Text report the
                    // same item.
                    if (this.Parent is CustomRadioButtonGroup customRadioButtonGroup)
                    {
                        customRadioButtonGroup.SelectedItem = this.Text;
                    }
                }
            }, false);
        }
    }
}
