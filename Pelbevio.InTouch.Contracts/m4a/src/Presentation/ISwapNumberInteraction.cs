using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Interface for the swap number presentation.
    /// </summary>
    public interface ISwapNumberInteraction
    {
        /// <summary>
        /// Invoked when presentation is done.
        /// </summary>
        event EventHandler<ValueEventArgs<SwapNumberResult>> ReturnValue;

        /// <summary>
        /// Shows this presentation element.
        /// </summary>
        /// <param name="configuration">Configuration to work with.</param>
        void Show(SwapNumberConfig configuration);
    }
}
