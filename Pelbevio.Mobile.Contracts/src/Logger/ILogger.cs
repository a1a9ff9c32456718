/*
 * Named logger tied to a declaring type; callers can test IsEnabledFor at a Level before passing
 * event data to Log.
 */
using System;

namespace Pelbevio.Mobile.Contracts.Logger
{
    public interface ILogger
    {
        string Name { get; }

        Type DeclaringType { get; }

        bool IsEnabledFor(Level level);

        void Log(LoggingEventData logEventData);
    }
}
