/*
 * Carries one template text to handlers, fixed once constructed.
 */
using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class TemplateEventArgs : EventArgs
    {
        public TemplateEventArgs(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }
}
