using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelbevio.Mobile.Contracts.Logger
{
    /// <summary>
    /// Logging severity ordered by Value, where a higher value means more severe; Off is far above
    /// the rest so it outranks every real level.
    /// </summary>
    public class Level : IComparable<Level>
    {
        public static readonly Level Off = new Level((int)Levels.Off, nameof(Levels.Off));
        public static readonly Level Fatal = new Level((int)Levels.Fatal, nameof(Levels.Fatal));
        public static readonly Level Error = new Level((int)Levels.Error, nameof(Levels.Error));
        public static readonly Level Warn = new Level((int)Levels.Warn, nameof(Levels.Warn));
        public static readonly Level Info = new Level((int)Levels.Info, nameof(Levels.Info));
        public static readonly Level Debug = new Level((int)Levels.Debug, nameof(Levels.Debug));
        public static readonly Level All = new Level((int)Levels.All, nameof(Levels.All));

        /// <summary>
        /// These are separate instances from the static fields, listed in ascending order; they
        /// still compare equal to the fields because Equals only uses Value.
        /// </summary>
        private static IEnumerable<Level> AvailableLevels { get; } = new List<Level>()
        {
            new Level((int)Levels.All, nameof(Levels.All)),
            new Level((int)Levels.Debug, nameof(Levels.Debug)),
            new Level((int)Levels.Info, nameof(Levels.Info)),
            new Level((int)Levels.Warn, nameof(Levels.Warn)),
            new Level((int)Levels.Error, nameof(Levels.Error)),
            new Level((int)Levels.Fatal, nameof(Levels.Fatal)),
            new Level((int)Levels.Off, nameof(Levels.Off)),
        }.AsReadOnly();

        /// <summary>
        /// The numbers set the ordering and are what the constructor accepts; changing them changes
        /// which levels pass a threshold.
        /// </summary>
        private enum Levels
        {
            // Summary:
            //     The All level has the lowest possible rank and is intended to turn on all
            //     logging.
            All = 0,

            // Summary:
            //     The Debug level designates lower priority, informational messages that are
            //     useful to developers.
            Debug = 5,

            // Summary:
            //     The Info level designates informational messages that highlight the progress
            //     of the application at coarse-grained level.
            Info = 10,

            // Summary:
            //     The Warn level designates potentially harmful situations.
            Warn = 15,

            // Summary:
            //     The Error level designates error events that might still allow the application
            //     to continue running.
            Error = 20,

            // Summary:
            //     The Fatal level designates very severe error events that will presumably lead
            //     the application to abort.
            Fatal = 25,

            // Summary:
            //     The Off level is intended to turn off logging.
            Off = 30000,
        }

        /// <summary>
        /// Any value that is not defined here, or a name that does not match the value
        /// case-insensitively, gives Warn, so an unknown level is never dropped silently. For
        /// example (10, "info") gives INFO, (10, "Debug") gives WARN, and (7, "Warn") gives WARN.
        /// </summary>
        public Level(int value, string name)
        {
            Levels level = Enum.IsDefined(typeof(Levels), value) ? (Levels)value : Levels.Warn;
            if (name?.ToUpper() != level.ToString().ToUpper())
            {
                level = Levels.Warn;
            }

            this.Value = (int)level;
            // Name is always upper case, even when the caller passed mixed case.
            this.Name = level.ToString().ToUpper();
        }

        public int Value { get; }

        public string Name { get; }

        public static IEnumerable<Level> GetAvailableLevels()
        {
            return AvailableLevels;
        }

        /// <summary>
        /// Levels compare by Value only, so distinct instances with the same value are equal;
        /// non-Level objects are equal only by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Level l)
            {
                return this.Value == l.Value;
            }
            else
            {
                return ReferenceEquals(this, obj);
            }
        }

        /// <summary>
        /// Kept in line with Equals: equal values give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Value;
        }

        /// <summary>
        /// other must not be null, because its Value is read directly.
        /// </summary>
        public int CompareTo(Level other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
