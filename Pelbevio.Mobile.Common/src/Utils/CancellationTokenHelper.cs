using System;
using System.Threading;

namespace Pelbevio.Mobile.Common.Utils
{
    /// <summary>
    /// Hands out the token of the current round of work. Cancel cancels it and starts a new round,
    /// so work begun after a Cancel gets a fresh token.
    /// </summary>
    public sealed class CancellationTokenHelper : IDisposable
    {
        private CancellationTokenSource source = new CancellationTokenSource();

        public CancellationToken Token => this.source.Token;

        public void Cancel()
        {
            Interlocked.Exchange(ref this.source, new CancellationTokenSource()).Cancel();
        }

        /// <summary>
        /// Cancels pending work; Token and Cancel throw ObjectDisposedException afterwards.
        /// </summary>
        public void Dispose()
        {
            this.source.Cancel();
            this.source.Dispose();
        }
    }
}
