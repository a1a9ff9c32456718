using System.Collections.Generic;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Describes all information needed and possible actions for a station.
    /// </summary>
    public interface IPresentationStation : IStation
    {
        /// <summary>
        /// Gets the the tour (view model) the station belongs to.
        /// </summary>
        IPresentationTour PresentationTour { get; }

        /// <summary>
        /// Gets the last reached status.
        /// </summary>
        StationStatus LastStatus { get; }

        /// <summary>
        /// Gets whether the station is finished.
        /// </summary>
        /// <returns>Whether the station is finished</returns>
        bool IsFinished();

        /// <summary>
        /// Checks if station status can be changed.
        /// </summary>
        /// <returns>True if station status can be changed.</returns>
        bool CanStationStatusChange();

        /// <summary>
        /// Checks if given station status can be be changed.
        /// </summary>
        /// <param name="stationStatus">Requested station status.</param>
        /// <param name="log">Logger.</param>
        /// <returns>True if station status can be to the given status.</returns>
        bool CanStrictStatusChange(StationStatus stationStatus, ILog log);

        /// <summary>
        /// All carlo documents of the station.
        /// </summary>
        /// <returns>The carlo documents of the station.</returns>
        IEnumerable<IFileEx> CarloDocuments();

        /// <summary>
        /// All pictures of the station.
        /// </summary>
        /// <returns>The pictures of the station.</returns>
        IEnumerable<IFile> Pictures();

        /// <summary>
        /// The signature file of the station.
        /// </summary>
        /// <returns>The signature file of the station.</returns>
        IFile SignatureFile();

        /// <summary>
        /// Returns the transmission state of the station signatures.
        /// </summary>
        /// <returns>Status of the signature transmission.</returns>
        TransmissionStatus GetSignaturesStatus();

        /// <summary>
        /// Returns the transmission state of the station pictures.
        /// </summary>
        /// <returns>Status of the pictures transmission.</returns>
        TransmissionStatus GetPicturesStatus();
    }
}
