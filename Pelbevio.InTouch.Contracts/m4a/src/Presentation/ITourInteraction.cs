using System;
using System.Collections.Generic;
using Pelbevio.InTouch.Contracts.ObjectModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the tour tab in the main view.
    /// </summary>
    public interface ITourInteraction
    {
        /// <summary>
        /// Driver want's to show tour details.
        /// </summary>
        event EventHandler<TourEventArgs> ShowDetails;

        /// <summary>
        /// Updates the UI with the list of offered tours.
        /// </summary>
        /// <param name="tours">List of offered tours</param>
        void Update(IEnumerable<IPresentationTour> tours);
    }
}
