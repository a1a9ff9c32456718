/*
 * Static logging hub: GetLogger asks the current factory for a base logger and wraps it so that
 * every event also goes to all registered additional loggers. It returns an ILog writer and
 * remembers it in a list. The shared Threshold in the wrapper decides whether a level is written,
 * not the base logger, so writers from the default null factory still feed the additional loggers.
 * Writers keep the base logger they were created with, so SetLoggerFactory must run before
 * GetLogger for a class's logger to reach the new factory. A hex dump helper for byte arrays sits
 * alongside.
 */
using System;
using System.Collections.Generic;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.Mobile.Common.Logger
{
    using System.Globalization;
    using System.Linq;

    public static class LogManager
    {
        #region Static Fields

        /// <summary>
        /// Every wrapper enumerates this list on each event. List.Add accepts duplicates, so a
        /// logger registered twice receives each event twice, and one UnRegister call removes only
        /// one occurrence. Registering or removing a logger from inside a Log call changes the list
        /// during enumeration, which List&lt;T&gt; rejects with InvalidOperationException.
        /// </summary>
        private static readonly List<ILogger> additionalLoggers = new List<ILogger>();

        /// <summary>
        /// Grows by one writer on each GetLogger call, including repeated calls for the same type.
        /// Nothing here removes entries.
        /// </summary>
        private static readonly List<ILog> requestedLoggers = new List<ILog>();

        /// <summary>
        /// Loggers from the default factory discard everything until SetLoggerFactory replaces it.
        /// </summary>
        private static ILoggerFactory loggerFactory = new NullLoggerFactory();

        #endregion

        #region Constructors and Destructors

        static LogManager()
        {
            Threshold = Level.All;
            MaxFileSize = 102400;
        }

        #endregion

        #region Public Properties

        public static Level Threshold { get; set; }

        public static int MaxFileSize { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Takes the first count bytes, or fewer if the array is shorter, and splits them into
        /// lines of bytesPerLine bytes. Each line holds the prefix, the six-digit decimal offset of
        /// its first byte, and each byte as two-digit uppercase hex followed by a space. Every
        /// line, the last included, ends with a newline. Example: bytes 01 02 03 04 05 with count
        /// 5, bytesPerLine 4 and prefix "p" give "p 000000: 01 02 03 04 " and "p 000004: 05 ". A
        /// count of 0 or less yields an empty string. A bytesPerLine of 0 throws
        /// DivideByZeroException as soon as any byte is taken.
        /// </summary>
        public static string CreateByteDump(
            byte[] ba,
            int count,
            string prefix,
            int bytesPerLine)
        {
            return
                ba.TakeWhile((b, i) => i < count)
                  .Select((c, i) => new { Char = c, Chunk = i / bytesPerLine })
                  .GroupBy(c => c.Chunk)
                  .Select(
                      g => string.Format(
                          "{0} {1:d6}: {2}",
                          prefix,
                          g.Key * bytesPerLine,
                          g.Select(c => string.Format("{0:X2} ", c.Char))
                           .Aggregate((s, i) => s + i))
                  )
                  .Aggregate(string.Empty, (s, i) => s + i + Environment.NewLine);
        }

        /// <summary>
        /// A registered logger also gets events from writers created before it was registered,
        /// because wrappers read the list at log time.
        /// </summary>
        public static void RegisterAdditionalLogger(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            additionalLoggers.Add(logger);
        }

        public static void UnRegisterAdditionalLogger(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            additionalLoggers.Remove(logger);
        }

        public static ILog GetLogger(Type type)
        {
            // Each call builds a new wrapper and writer, even for a type already requested.
            return CreateLogWriter(loggerFactory.CreateLogger(type));
        }

        public static void SetLoggerFactory(ILoggerFactory factory)
        {
            // The factory is not null-checked; the next GetLogger call dereferences it.
            loggerFactory = factory;
        }

        #endregion

        #region Methods

        public static IEnumerable<ILog> GetCurrentLoggers()
        {
            // Returns the live list itself, so callers see writers added later. Enumerating it
            // while a GetLogger call adds to it throws InvalidOperationException.
            return requestedLoggers;
        }

        private static ILog CreateLogWriter(ILogger logger)
        {
            LogWriter writer = new LogWriter(new AdditionalLoggerWrapper(logger));
            requestedLoggers.Add(writer);
            return writer;
        }

        #endregion

        /// <summary>
        /// Sits between each writer and its base logger. It takes over the level check and fans
        /// each event out, first to the base logger and then to every additional logger in
        /// registration order.
        /// </summary>
        private class AdditionalLoggerWrapper : Contracts.Logger.Logger
        {
            #region Fields

            private readonly ILogger baseLogger;

            #endregion

            #region Constructors and Destructors

            /// <summary>
            /// Takes the base logger's declaring type, which the writer then stamps on every event
            /// it creates.
            /// </summary>
            public AdditionalLoggerWrapper(ILogger baseLogger)
                : base(baseLogger.DeclaringType)
            {
                this.baseLogger = baseLogger;
            }

            #endregion

            #region Public Methods and Operators

            public override bool IsEnabledFor(Level level)
            {
                // A level passes when Threshold compares less than or equal to it. The base
                // logger's own IsEnabledFor is never consulted, so changing Threshold affects
                // every writer at once, including writers already handed out.
                return Threshold.CompareTo(level) <= 0;
            }

            public override void Log(LoggingEventData logEvent)
            {
                // The base logger is written first, so an exception from it stops delivery to the
                // additional loggers.
                this.baseLogger.Log(logEvent);
                foreach (ILogger logger in additionalLoggers)
                {
                    logger.Log(logEvent);
                }
            }

            #endregion
        }

        /// <summary>
        /// Each method checks the level before formatting, so a disabled level never pays for
        /// string.Format. The single-argument method it then calls repeats the same check.
        /// </summary>
        private class LogWriter : ILog
        {
            #region Constructors and Destructors

            public LogWriter(ILogger logger)
            {
                this.Logger = logger;
            }

            public ILogger Logger { get; }
            #endregion

            #region Public Methods and Operators

            public void Debug(object message)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    Logger.Log(new LoggingEventData(message, Level.Debug, null, Logger.DeclaringType));
                }
            }

            /// <summary>
            /// Writes two separate events at the same level, first the message and then the
            /// flattened exception. The Info, Warn and Error pairs follow the same pattern.
            /// </summary>
            public void Debug(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    Debug(message);
                    Debug(exception.FlattenException());
                }
            }

            public void DebugFormat(string format, params object[] args)
            {
                if (Logger.IsEnabledFor(Level.Debug))
                {
                    // Format overloads without a provider use the invariant culture, so numbers
                    // and dates render the same whatever the device locale. Only the
                    // IFormatProvider overloads let the caller choose.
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
                    Debug(string.Format(provider, format, args));
                }
            }

            public void Info(object message)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Logger.Log(new LoggingEventData(message, Level.Info, null, Logger.DeclaringType));
                }
            }

            public void Info(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Info))
                {
                    Info(message);
                    Info(exception.FlattenException());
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
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    Logger.Log(new LoggingEventData(message, Level.Warn, null, Logger.DeclaringType));
                }
            }

            public void Warn(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Warn))
                {
                    Warn(message);
                    Warn(exception.FlattenException());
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
                if (Logger.IsEnabledFor(Level.Error))
                {
                    // An Exception passed as the message is sent to the two-argument overload with
                    // the text "Exception". The result is a text event followed by the flattened
                    // exception instead of the raw exception object.
                    Exception exception = message as Exception;
                    if (exception != null)
                    {
                        Error("Exception", exception);
                    }
                    else
                    {
                        Logger.Log(new LoggingEventData(message, Level.Error, null, Logger.DeclaringType));
                    }
                }
            }

            public void Error(object message, Exception exception)
            {
                if (Logger.IsEnabledFor(Level.Error))
                {
                    Error(message);
                    Error(exception.FlattenException());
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
                    Error(string.Format(provider, format, args));
                }
            }

            #endregion
        }

        #region NullLogger

        private class NullLoggerFactory : ILoggerFactory
        {
            #region Public Methods and Operators

            public ILogger CreateLogger(Type type)
            {
                return new NullLogger(type);
            }

            #endregion
        }

        private class NullLogger : Contracts.Logger.Logger
        {
            #region Constructors and Destructors

            public NullLogger(Type declaringType)
                : base(declaringType)
            {
            }

            #endregion

            #region Public Methods and Operators

            /// <summary>
            /// The wrapper never asks this, so returning false does not block events. They reach
            /// the empty Log below and end there, while the wrapper still delivers them to the
            /// additional loggers.
            /// </summary>
            public override bool IsEnabledFor(Level level)
            {
                return false;
            }

            public override void Log(LoggingEventData logEventdata)
            {
            }

            #endregion
        }

        #endregion
    }
}
