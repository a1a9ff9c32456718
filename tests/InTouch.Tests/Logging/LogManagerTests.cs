/*
 * Tests the static LogManager through a factory that hands out in-memory loggers, each recording
 * every entry. Each test installs a new factory first, so factory.Last is the logger made by the
 * GetLogger call that follows.
 */
using System;
using System.Collections.Generic;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Xunit;

namespace InTouch.Tests.Logging
{
    public class LogManagerTests
    {
        private sealed class Sink : Logger
        {
            public Sink(Type type) : base(type) { }

            public List<LoggingEventData> Entries { get; } = new List<LoggingEventData>();

            /// <summary>
            /// Returning true for every level leaves all filtering to LogManager.Threshold, which
            /// is what the first test measures.
            /// </summary>
            public override bool IsEnabledFor(Level level) => true;

            public override void Log(LoggingEventData logEventData) => Entries.Add(logEventData);
        }

        private sealed class SinkFactory : ILoggerFactory
        {
            public Sink Last { get; private set; }

            public Level Threshold { get; set; }

            public int MaxFileSize { get; set; }

            /// <summary>
            /// Keeps the newest logger, so a test can read what the logger it asked for recorded.
            /// </summary>
            public ILogger CreateLogger(Type type) => Last = new Sink(type);
        }

        private class FilterProbe { }

        private class FormatProbe { }

        [Fact]
        public void ThresholdDecidesWhichLevelsAreWritten()
        {
            var factory = new SinkFactory();
            LogManager.SetLoggerFactory(factory);
            var log = LogManager.GetLogger<FilterProbe>();
            try
            {
                LogManager.Threshold = Level.Info;
                log.Trace("t");
                log.Debug("d");
                log.Info("i");
                log.Warn("w");
                Assert.Equal(new[] { "i", "w" }, factory.Last.Entries.ConvertAll(e => e.Message));

                LogManager.Threshold = Level.All;
                log.Trace("t");
                // Index 2 is the Trace entry, after "i" and "w", and its level is recorded as All.
                Assert.Equal(Level.All, factory.Last.Entries[2].Level);
            }
            finally
            {
                // The threshold is static and shared, so Warn is restored here even when an
                // assertion fails.
                LogManager.Threshold = Level.Warn;
            }
        }

        [Fact]
        public void FormatUsesInvariantCultureUnlessAProviderIsGiven()
        {
            var factory = new SinkFactory();
            LogManager.SetLoggerFactory(factory);
            var log = LogManager.GetLogger(typeof(FormatProbe));
            log.WarnFormat("{0} of {1}", 1.5, "x");
            log.WarnFormat(new System.Globalization.CultureInfo("de-DE"), "{0}", 1.5);
            // Without a provider, 1.5 is formatted with a dot; the de-DE culture gives a comma.
            Assert.Equal(new[] { "1.5 of x", "1,5" }, factory.Last.Entries.ConvertAll(e => e.Message));
            Assert.Equal(typeof(FormatProbe), factory.Last.DeclaringType);
        }
    }
}
