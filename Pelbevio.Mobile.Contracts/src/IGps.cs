using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    ///     Use IGps to work with GPS data.
    /// </summary>
    public interface IGps : IStartableTask, IGpsHandler
    {
        /// <summary>
        ///     Gets last GPS position fix or null if the GPS is switched off.
        /// </summary>
        IGpsPosition Position { get; }

        /// <summary>
        ///     Gets the state of the GPS.
        /// </summary>
        GpsState GpsState { get; }

        /// <summary>
        ///     Gets value that indicates if GPS sending message or not.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Stops and starts the GPS again.
        /// </summary>
        void Restart();

        /// <summary>
        /// The tag identifies which requester asked for the interval.
        /// </summary>
        void SetUpdateInterval(TimeSpan updateInterval, string tag);
    }
}
