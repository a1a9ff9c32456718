/*
 * Abstract ILogger base that fixes the declaring type and the name at construction and leaves
 * level checks and writing to subclasses.
 */
using System;

namespace Pelbevio.Mobile.Contracts.Logger
{
    public abstract class Logger : ILogger
    {
        protected Logger(Type declaringType, string name = null)
        {
            this.DeclaringType = declaringType;
            // The name falls back to the type's FullName only when the name is null or empty and a
            // type is given; otherwise the name is kept as passed, even when it is null.
            if (string.IsNullOrEmpty(name) && this.DeclaringType != null)
            {
                this.Name = this.DeclaringType.FullName;
            }
            else
            {
                this.Name = name;
            }
        }

        public Type DeclaringType { get; }

        public string Name { get; }

        public abstract bool IsEnabledFor(Level level);

        public abstract void Log(LoggingEventData logEventData);
    }
}
