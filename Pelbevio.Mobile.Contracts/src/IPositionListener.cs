using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    ///     Provides GPS services (intended to replace the IGps service in the future)
    /// </summary>
    public interface IPositionListener : IGpsHandler
    {
        /// <summary>
        ///     Requested time updates will subsequently happen every minimumTimeInterval
        /// </summary>
        TimeSpan MinimumInterval { get; set; }

        /// <summary>
        ///     Requested distance updates will subsequently happen every minimunDistance meters.
        /// </summary>
        double MinimumDistance { get; set; }

        /// <summary>
        ///     Serves as a simple try/catch wrapper for IsListening.
        ///     Written to make it easier to write safe code.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        ///     Returns whether this Provider is currently receiving update events
        /// </summary>
        bool IsListening { get; }

        /// <summary>
        ///     Begins listening using the settings established in MinimumInterval and MinimumDistance.
        ///     Calling this method when IsListening is true does nothing.
        /// </summary>
        void Start();

        /// <summary>
        ///     Stop listening.
        /// </summary>
        void Halt();
    }
}
