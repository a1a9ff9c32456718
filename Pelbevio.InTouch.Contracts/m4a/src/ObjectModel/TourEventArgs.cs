using Pelbevio.InTouch.Contracts.Presentation;
using System;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
    /// <summary>
    /// Wraps the tour that the event is about.
    /// </summary>
    public class TourEventArgs : EventArgs
    {
        public TourEventArgs(IPresentationTour tour)
        {
            this.Tour = tour;
        }

        public IPresentationTour Tour { get; private set; }
    }
}
