/*
 * Carries the selected template string, set once by the constructor.
 */
using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class TextSelectedEventArgs : EventArgs
    {
        public TextSelectedEventArgs(string template)
        {
            this.Template = template;
        }

        public string Template { get; private set; }
    }
}
