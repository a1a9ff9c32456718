/*
 * Carries a text message's Guid to handlers, fixed once constructed.
 */
using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class TextMessageEventArgs : EventArgs
    {
        public TextMessageEventArgs(Guid id)
        {
            this.Id = id;
        }

        public Guid Id { get; private set; }
    }
}
