/*
 * Carries a log-on outcome and a properties string. Both are set once in the constructor and are
 * read-only to handlers.
 */
using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public class LogOnFinishedEventArgs : EventArgs
    {
        public LogOnFinishedEventArgs(LogOnResult result, string properties)
        {
            this.Result = result;
            this.Properties = properties;
        }

        public string Properties { get; private set; }

        public LogOnResult Result { get; private set; }
    }
}
