/*
 * Carries the chosen navigation type to handlers, fixed once the constructor sets it.
 */
namespace Pelbevio.InTouch.Contracts.Presentation
{
    using Pelbevio.Mobile.Contracts;
    using System;

    public class NavigationSelectionArgs : EventArgs
    {
        public NavigationSelectionArgs(NavigationType type)
        {
            this.Type = type;
        }

        public NavigationType Type { get; private set; }
    }
}
