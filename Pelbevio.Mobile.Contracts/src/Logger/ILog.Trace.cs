using System;

namespace Pelbevio.Mobile.Contracts.Logger
{
    /// <summary>
    /// The trace level of <see cref="ILog"/>; the older M4A log (019) has none.
    /// </summary>
    public partial interface ILog
    {
        void Trace(object message);

        void Trace(object message, Exception exception);

        void TraceFormat(string format, params object[] args);

        void TraceFormat(string format, object arg0);

        void TraceFormat(string format, object arg0, object arg1);

        void TraceFormat(string format, object arg0, object arg1, object arg2);

        void TraceFormat(IFormatProvider provider, string format, params object[] args);
    }
}
