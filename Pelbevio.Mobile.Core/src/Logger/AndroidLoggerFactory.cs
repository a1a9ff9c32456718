using System;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.Mobile.Core.Logger
{
    /// <summary>
    /// Makes the loggers of the app: each writes to the device log (logcat) under its type's name, from
    /// where the crash handler's log collector gathers the log files.
    /// </summary>
    public class AndroidLoggerFactory : ILoggerFactory
    {
        public ILogger CreateLogger(Type type) => new AndroidLogger(type);

        private sealed class AndroidLogger : Contracts.Logger.Logger
        {
            public AndroidLogger(Type type)
                : base(type)
            {
            }

            public override bool IsEnabledFor(Level level) => true;

            public override void Log(LoggingEventData logEventData)
            {
                string tag = this.DeclaringType?.Name ?? this.Name;
                string message = logEventData.Exception == null ? logEventData.Message : logEventData.Message + " " + logEventData.Exception;
                if (logEventData.Level.CompareTo(Level.Error) >= 0)
                {
                    Android.Util.Log.Error(tag, message);
                }
                else if (logEventData.Level.CompareTo(Level.Warn) >= 0)
                {
                    Android.Util.Log.Warn(tag, message);
                }
                else if (logEventData.Level.CompareTo(Level.Info) >= 0)
                {
                    Android.Util.Log.Info(tag, message);
                }
                else
                {
                    Android.Util.Log.Debug(tag, message);
                }
            }
        }
    }
}
