using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Interface for station status dialog options.
    /// </summary>
    public interface IStationStatusInteraction
    {
        /// <summary>
        /// Gets or sets the status user right
        /// </summary>
        UserRights UserRightArrival { get; set; }

        /// <summary>
        /// Gets or sets the status user right
        /// </summary>
        UserRights UserRightBeginLoadingUnloading { get; set; }

        /// <summary>
        /// Gets or sets the status user right
        /// </summary>
        UserRights UserRightEndLoadingUnloading { get; set; }

        /// <summary>
        /// Gets or sets the status user right
        /// </summary>
        UserRights UserRightDeparture { get; set; }

        /// <summary>
        /// Gets or sets whether the problem reporting is enabled.
        /// </summary>
        bool ReportProblemsEnabled { get; set; }

        /// <summary>
        /// Gets or sets value indicating if the station status reset option is allowed.
        /// </summary>
        bool StationResetEnabled { get; set; }
    }
}
