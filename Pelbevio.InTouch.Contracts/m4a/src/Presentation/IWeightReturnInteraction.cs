using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class with weight entry.
    /// </summary>
    public interface IWeightReturnInteraction
    {
        /// <summary>
        /// Fired when the user enters a weight.
        /// </summary>
        event EventHandler<ValueEventArgs<decimal>> ReturnValue;

        /// <summary>
        /// Gets or sets the value to be edited (if null, the view will be cleared).
        /// </summary>
        decimal? CurrentValue { get; set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Sets the texts used to describe the weight value.
        /// </summary>
        /// <param name="titleText">The headline of the view.</param>
        /// <param name="valueDescriptionText">The description of the text (left from the value).</param>
        void SetDisplayText(string titleText, string valueDescriptionText);
    }
}
