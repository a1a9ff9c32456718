using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Behaviors
{
    /// <summary>
    /// Keeps an entry's text valid while the user types: a change to a text that is not valid is
    /// undone. An empty text is always allowed.
    /// </summary>
    public abstract class GenericEntryValueBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += this.OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= this.OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        protected abstract bool IsValid(string text);

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && !this.IsValid(e.NewTextValue))
            {
                ((Entry)sender).Text = e.OldTextValue;
            }
        }
    }

    /// <summary>Allows digits only.</summary>
    public sealed class GenericEntryIntegerValueBehavior : GenericEntryValueBehavior
    {
        protected override bool IsValid(string text) => text.All(char.IsDigit);
    }

    /// <summary>Allows a decimal number of the current culture.</summary>
    public sealed class GenericEntryDecimalValueBehavior : GenericEntryValueBehavior
    {
        protected override bool IsValid(string text) => decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _);
    }

    /// <summary>Allows numbers from <see cref="MinValue"/> to <see cref="MaxValue"/>.</summary>
    public sealed class GenericEntryMinMaxValueBehavior : GenericEntryValueBehavior
    {
        public double MinValue { get; set; } = double.MinValue;

        public double MaxValue { get; set; } = double.MaxValue;

        protected override bool IsValid(string text) =>
            double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out double value) && value >= this.MinValue && value <= this.MaxValue;
    }
}
