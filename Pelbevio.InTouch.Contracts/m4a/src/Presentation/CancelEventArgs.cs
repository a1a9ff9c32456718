/*
 * Carries a Cancel flag that defaults to false. It is a readonly field, so handlers cannot change
 * it.
 */
using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class CancelEventArgs : EventArgs
    {
        public readonly bool Cancel;

        public CancelEventArgs(bool cancel = false)
        {
            this.Cancel = cancel;
        }
    }
}
