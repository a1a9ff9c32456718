using System;

namespace Pelbevio.Mobile.Contracts.Logger
{
    /// <summary>
    /// Immutable snapshot of one log call; the message is turned into text at construction, so
    /// later changes to the message object are not seen.
    /// </summary>
    public readonly struct LoggingEventData
    {
        /// <summary>
        /// Only message and declaringType get defaults: a null message becomes empty, and a null
        /// type gives an empty LoggerName. Level and exception are stored as given.
        /// </summary>
        public LoggingEventData(object message, Level level, Exception exception, Type declaringType, Type wrapperType = null)
        {
            this.Level = level;
            // Local time, not UTC, taken when the event is built rather than when it is written.
            this.TimeStamp = DateTime.Now;
            this.Exception = exception;

            if (message != null)
            {
                this.Message = message.ToString();
            }
            else
            {
                this.Message = string.Empty;
            }

            if (declaringType != null)
            {
                this.LoggerName = declaringType.FullName;
            }
            else
            {
                this.LoggerName = string.Empty;
            }

            // Marks the frame where caller lookup stops; a wrapper type, when given, takes
            // precedence so the wrapper's own frames are skipped.
            this.CallerStackBoundaryDeclaringType = wrapperType ?? declaringType;
        }

        // Summary:
        //     Gets the name of the logger that logged the event.
        //
        // Returns:
        //     The name of the logger that logged the event.
        public string LoggerName { get; }

        // Summary:
        //     Gets the Level of the logging event.
        //
        // Returns:
        //     The Level of the logging event.
        public Level Level { get; }

        // Summary:
        //     Gets the message object used to initialize this event.
        //
        // Returns:
        //     The message object used to intialize this event.
        public string Message { get; }

        // Summary:
        //     Gets the time stamp when the output event was created.
        public DateTime TimeStamp { get; }

        /// <summary>
        /// May be null when no exception was logged.
        /// </summary>
        public Exception Exception { get; }

        public Type CallerStackBoundaryDeclaringType { get; }
    }
}
