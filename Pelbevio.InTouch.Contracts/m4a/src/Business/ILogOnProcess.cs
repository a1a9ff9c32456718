/*
 * Log-on process started with an auto-login flag. It ends either through Finished, which carries a
 * LogOnResult and a properties string, or through Aborted.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using System;

namespace Pelbevio.InTouch.Contracts.Business
{
    public interface ILogOnProcess
    {
        event EventHandler<LogOnFinishedEventArgs> Finished;

        event EventHandler Aborted;

        bool BackButton { get; set; }

        void Initialize(bool autoLoginEnabled);
    }
}
