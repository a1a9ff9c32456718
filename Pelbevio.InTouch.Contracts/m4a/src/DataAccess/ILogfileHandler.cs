/*
 * Log file handler that can be halted and must be disposed.
 */
using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    public interface ILogfileHandler : IDisposable
    {
        void Halt();
    }
}
