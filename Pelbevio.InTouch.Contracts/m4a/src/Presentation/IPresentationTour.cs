using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Describes all information needed and possible actions for the loaded tour.
    /// </summary>
    public interface IPresentationTour : ITour
    {
        /// <summary>
        /// Gets the ordered stations of the tour.
        /// </summary>
        IPresentationStation[] OrderedStations { get; }

        /// <summary>
        /// Gets the all stations of the tour (without tour properties as destinations).
        /// </summary>
        IPresentationStation[] AllStations { get; }

        /// <summary>
        /// Gets the tour start destination.
        /// </summary>
        string StartDestination { get; }

        /// <summary>
        /// Gets the tour end destination.
        /// </summary>
        string EndDestination { get; }
    }
}
