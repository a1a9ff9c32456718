using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the gps connection menu.
    /// </summary>
    public interface IGpsConnectionMenuInteraction
    {
        /// <summary>
        /// Gets fired when the user requests a menu for the state.
        /// </summary>
        event EventHandler OptionsRequest;

        /// <summary>
        /// Gets or sets whether there is a gps problem.
        /// </summary>
        bool GpsProblem { get; set; }

        /// <summary>
        /// Gets or sets whether there is a comunication problem.
        /// </summary>
        bool ComunicationProblem { get; set; }
    }
}
