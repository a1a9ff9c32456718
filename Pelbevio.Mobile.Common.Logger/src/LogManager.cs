/*
 * Hands out per-type ILog instances that filter by the global Threshold and pass each event to a
 * factory-made logger and then to every registered additional logger. GetLogger builds the chain
 * LogWriter → AdditionalLoggerWrapper → factory logger and caches it per type through a weak
 * reference, so it can be reused while callers hold it and collected once they drop it. The
 * factory is read only when a log is created, so SetLoggerFactory should run before the first
 * GetLogger calls whose logs must reach the real factory. Until then a null factory is used whose
 * loggers discard everything, though additional loggers still receive events. A sampled share of
 * Error calls that carry an exception is also sent to App Center Crashes.
 */
namespace Pelbevio.Mobile.Common.Logger
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;

    using Pelbevio.Mobile.Contracts.Logger;

    /// <summary>
    /// Log Manager for logging
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Shared by every LogWriter for Error sampling; System.Random is not thread-safe, so each
        /// draw is taken under a lock on this instance.
        /// </summary>
        private static readonly Random sampler = new Random();

        /// <summary>
        /// Add runs under a lock on this list, and Log walks a copy taken under the same lock,
        /// so a logger can be registered while another thread is logging.
        /// </summary>
        private static readonly List<ILogger> additionalLoggers = new List<ILogger>();

        /// <summary>
        /// Starting factory, so GetLogger works before SetLoggerFactory has ever been called.
        /// </summary>
        private static readonly ILoggerFactory nullLoggerFactory = new NullLoggerFactory();

        /// <summary>
        /// One weakly held log per type. An entry whose target has been collected stays until the
        /// next GetLogger for that type removes and replaces it.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, WeakReference<ILog>> loggers = new ConcurrentDictionary<Type, WeakReference<ILog>>();

        /// <summary>
        /// Read only inside GetLogger when a new log has to be built.
        /// </summary>
        private static ILoggerFactory loggerFactory = nullLoggerFactory;

        /// <summary>
        /// Sets the defaults before any member is used: Warn as the filter level and a MaxFileSize
        /// of 10 * 1024 * 1024 = 10,485,760.
        /// </summary>
        static LogManager()
        {
            Threshold = Level.Warn;
            MaxFileSize = 10 * 1024 * 1024;
        }

        /// <summary>
        /// Gets or sets the threshold. Only messages whose level are above or equal to this constant are logged. Default is Level.Warn;
        /// </summary>
        public static Level Threshold { get; set; }

        /// <summary>
        /// Gets or sets the size of the max file.
        /// </summary>
        /// <value>
        /// The size of the max file.
        /// </value>
        public static int MaxFileSize { get; set; }

        /// <summary>
        /// Registers the additional logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <exception cref="ArgumentNullException">if additional logger could not be logged</exception>
        public static void RegisterAdditionalLogger(ILogger logger)
        {
            // Rejecting null here means the loop in AdditionalLoggerWrapper.Log never calls
            // through a null entry.
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            lock (additionalLoggers)
            {
                // Duplicates are not checked, so a logger registered twice receives each event
                // twice.
                additionalLoggers.Add(logger);
            }
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>log instance</returns>
        public static ILog GetLogger(Type type)
        {
            WeakReference<ILog> existingLogger = null;
            // The ContainsKey test is followed by a separate TryGetValue. If another thread
            // removes the entry in between, existingLogger stays null and the method goes on to
            // build a new log.
            if (loggers.ContainsKey(type))
            {
                loggers.TryGetValue(type, out existingLogger);
            }

            ILog log = null;
            // weakRefFound is null when there was no entry, false when the entry's target was
            // collected, and true when a live log was found.
            var weakRefFound = existingLogger?.TryGetTarget(out log);
            // Only a collected entry is removed, which clears the key so that the TryAdd below can
            // store the replacement.
            if (weakRefFound == false && loggers.ContainsKey(type))
            {
                loggers.TryRemove(type, out _);
            }

            if (log == null)
            {
                // Uses whichever factory is current now; later SetLoggerFactory calls do not
                // change a log built here while it stays alive.
                log = CreateLogWriter(loggerFactory.CreateLogger(type));
                existingLogger = new WeakReference<ILog>(log);
                // If another thread stored an entry for the type first, TryAdd keeps that entry,
                // and this call still returns its own new log.
                loggers.TryAdd(type, existingLogger);
            }

            return log;
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <typeparam name="T">logger type</typeparam>
        /// <returns>log instance</returns>
        public static ILog GetLogger<T>()
        {
            return GetLogger(typeof(T));
        }

        /// <summary>
        /// Sets the logger factory.
        /// </summary>
        /// <param name="factory">The factory.</param>
        public static void SetLoggerFactory(ILoggerFactory factory)
        {
            // Affects only logs created from now on. A null factory is not rejected here, and the
            // next GetLogger that has to build a log would throw when calling CreateLogger.
            loggerFactory = factory;
        }

        private static ILog CreateLogWriter(ILogger logger)
        {
            // Every ILog handed out has this shape: level checks and event building in LogWriter,
            // filtering and fan-out in the wrapper.
            return new LogWriter(new AdditionalLoggerWrapper(logger));
        }

        /// <summary>
        /// Decides which levels are enabled from LogManager.Threshold alone, never asking the base
        /// logger. Every event that passes goes to the base logger first and then to a snapshot of
        /// the additional loggers.
        /// </summary>
        private sealed class AdditionalLoggerWrapper : Contracts.Logger.Logger
        {
            private readonly ILogger baseLogger;

            /// <summary>
            /// baseLogger must not be null, because its DeclaringType is read in the base
            /// constructor call before the field is set.
            /// </summary>
            public AdditionalLoggerWrapper(ILogger baseLogger)
                : base(baseLogger.DeclaringType)
            {
                this.baseLogger = baseLogger;
            }

            public override bool IsEnabledFor(Level level)
            {
                // Enabled when Threshold compares as less than or equal to the level. With the
                // default Threshold of Warn, a Warn event passes because CompareTo returns 0.
                return LogManager.Threshold.CompareTo(level) <= 0;
            }

            public override void Log(LoggingEventData logEvent)
            {
                // The base logger runs first. If it throws, no additional logger sees the event;
                // likewise, one sink throwing stops the sinks after it.
                baseLogger.Log(logEvent);
                ILogger[] sinks;
                lock (LogManager.additionalLoggers)
                {
                    // The sinks are called after the lock is released, so a sink that logs or
                    // registers another logger does not do so while holding the list lock.
                    sinks = LogManager.additionalLoggers.ToArray();
                }

                foreach (var logger in sinks)
                {
                    logger.Log(logEvent);
                }
            }
        }

        /// <summary>
        /// Implements ILog on top of one ILogger. Each level has a message/exception method that
        /// checks IsEnabledFor and builds a LoggingEventData; the message-only and Format overloads
        /// route into it.
        /// </summary>
        private sealed class LogWriter : ILog
        {
            public LogWriter(ILogger logger)
            {
                Logger = logger;
            }

            public ILogger Logger { get; }

            public void Trace(object message)
            {
                // Passing a null exception keeps event building in one place for this level.
                Trace(message, null);
            }

            public void Trace(object message, Exception exception)
            {
                // Trace events are built and checked with Level.All as their level.
                if (Logger.IsEnabledFor(Level.All))
                {
                    Logger.Log(new LoggingEventData(message, Level.All, exception, Logger.DeclaringType, typeof(LogWriter)));
                }
            }

            public void TraceFormat(string format, params object[] args)
            {
                // Checking before formatting skips the string.Format cost when the level is off.
                // Trace checks again, and the event is dropped if Threshold changed in between.
                if (Logger.IsEnabledFor(Level.All))
                {
                    // The non-provider overloads always format with the invariant culture, so
                    // output does not depend on the device's culture.
                    Trace(string.Format(CultureInfo.InvariantCulture, format, args));
                }
            }

            public void TraceFormat(string format, object arg0)
            {
                if (Logger.IsEnabledFor(Level.All))
                {
                    Trace(string.Format(CultureInfo.InvariantCulture, format, arg0));
                }
            }

            public void TraceFormat(string format, object arg0, object arg1)
            {
                if (Logger.IsEnabledFor(Level.All))
                {
                    Trace(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1));
                }
            }

            public void TraceFormat(string format, object arg0, object arg1, object arg2)
            {
                if (Logger.IsEnabledFor(Level.All))
                {
                    Trace(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1, arg2));
                }
            }

            public void TraceFormat(IFormatProvider provider, string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.All))
                {
                    // Only this overload uses a caller-supplied provider; a null provider falls
                    // back to the current culture, as string.Format does.
                    Trace(string.Format(provider, format, args));
                }
            }

            public void Debug(object message)
            {
                Debug(message, null);
            }

            public void Debug(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    Logger.Log(new LoggingEventData(message, Level.Debug, exception, Logger.DeclaringType, typeof(LogWriter)));
                }
            }

            public void DebugFormat(string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    Debug(string.Format(CultureInfo.InvariantCulture, format, args));
                }
            }

            public void DebugFormat(string format, object arg0)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    Debug(string.Format(CultureInfo.InvariantCulture, format, arg0));
                }
            }

            public void DebugFormat(string format, object arg0, object arg1)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    Debug(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1));
                }
            }

            public void DebugFormat(string format, object arg0, object arg1, object arg2)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    Debug(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1, arg2));
                }
            }

            public void DebugFormat(IFormatProvider provider, string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    // The formatted string becomes the message, so no exception is attached to the
                    // event.
                    Debug(string.Format(provider, format, args));
                }
            }

            public void Info(object message)
            {
                Info(message, null);
            }

            public void Info(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Logger.Log(new LoggingEventData(message, Level.Info, exception, Logger.DeclaringType, typeof(LogWriter)));
                }
            }

            public void InfoFormat(string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Info(string.Format(CultureInfo.InvariantCulture, format, args));
                }
            }

            public void InfoFormat(string format, object arg0)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Info(string.Format(CultureInfo.InvariantCulture, format, arg0));
                }
            }

            public void InfoFormat(string format, object arg0, object arg1)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Info(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1));
                }
            }

            public void InfoFormat(string format, object arg0, object arg1, object arg2)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Info(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1, arg2));
                }
            }

            public void InfoFormat(IFormatProvider provider, string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Info(string.Format(provider, format, args));
                }
            }

            public void Warn(object message)
            {
                Warn(message, null);
            }

            public void Warn(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    // Warn is the default Threshold, so with the defaults this is the lowest level
                    // that is written.
                    Logger.Log(new LoggingEventData(message, Level.Warn, exception, Logger.DeclaringType, typeof(LogWriter)));
                }
            }

            public void WarnFormat(string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    Warn(string.Format(CultureInfo.InvariantCulture, format, args));
                }
            }

            public void WarnFormat(string format, object arg0)
            {
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    Warn(string.Format(CultureInfo.InvariantCulture, format, arg0));
                }
            }

            public void WarnFormat(string format, object arg0, object arg1)
            {
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    Warn(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1));
                }
            }

            public void WarnFormat(string format, object arg0, object arg1, object arg2)
            {
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    Warn(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1, arg2));
                }
            }

            public void WarnFormat(IFormatProvider provider, string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    Warn(string.Format(provider, format, args));
                }
            }

            public void Error(object message)
            {
                Error(message, null);
            }

            public void Error(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Error))
                {
                    // The event is always logged in full before sampling. The App Center step
                    // below only adds a separate report; it never replaces the log entry.
                    Logger.Log(new LoggingEventData(message, Level.Error, exception, Logger.DeclaringType, typeof(LogWriter)));

                    // 10% is sent to AppCenter as new error
                    int sample;
                    lock (sampler)
                    {
                        // Next(0, 100) returns 0 to 99, so the test below accepts 10 of the 100
                        // possible values, which is about one call in ten.
                        sample = sampler.Next(0, 100);
                    }

                    // The draw is made for every enabled Error call, including ones with nothing
                    // to report.
                    if (sample < 10)
                    {
                        // additionally log into central crash/error system
                        if (exception != null)
                        {
                            // An explicit exception takes precedence: Error("x", ex) reports ex,
                            // Error(ex) reports ex through the pattern match below, and Error("x")
                            // reports nothing.
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                        }
                        else if (message is Exception exc)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(exc);
                        }
                    }
                }
            }

            public void ErrorFormat(string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Error))
                {
                    Error(string.Format(CultureInfo.InvariantCulture, format, args));
                }
            }

            public void ErrorFormat(string format, object arg0)
            {
                if (Logger.IsEnabledFor(Level.Error))
                {
                    Error(string.Format(CultureInfo.InvariantCulture, format, arg0));
                }
            }

            public void ErrorFormat(string format, object arg0, object arg1)
            {
                if (Logger.IsEnabledFor(Level.Error))
                {
                    Error(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1));
                }
            }

            public void ErrorFormat(string format, object arg0, object arg1, object arg2)
            {
                if (Logger.IsEnabledFor(Level.Error))
                {
                    Error(string.Format(CultureInfo.InvariantCulture, format, arg0, arg1, arg2));
                }
            }

            public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Error))
                {
                    // ErrorFormat never attaches an exception, so its events are logged but never
                    // sent to App Center.
                    Error(string.Format(provider, format, args));
                }
            }
        }

        /// <summary>
        /// Default factory: it creates a NullLogger that carries the requested type, so
        /// DeclaringType is still set on the wrapper.
        /// </summary>
        private sealed class NullLoggerFactory : ILoggerFactory
        {
            public Level Threshold { get; set; }

            public int MaxFileSize { get; set; }

            public ILogger CreateLogger(Type type)
            {
                return new NullLogger(type);
            }
        }

        /// <summary>
        /// Discards every event it is given. Because AdditionalLoggerWrapper does not consult its
        /// IsEnabledFor, only the empty Log affects behaviour, and the additional loggers are still
        /// called.
        /// </summary>
        private sealed class NullLogger : Contracts.Logger.Logger
        {
            public NullLogger(Type declaringType)
                : base(declaringType)
            {
            }

            public override bool IsEnabledFor(Level level)
            {
                return false;
            }

            public override void Log(LoggingEventData logEventdata)
            {
            }
        }
    }
}
