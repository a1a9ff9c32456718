/*
 * Carries two flags for a station status dialog, taken as load then show, both fixed at
 * construction.
 */
namespace Pelbevio.InTouch.Contracts.Presentation
{
    using System;

    public class StationStatusDialogEventArgs : EventArgs
    {
        public StationStatusDialogEventArgs(bool load, bool show)
        {
            this.Load = load;
            this.Show = show;
        }

        public bool Show { get; private set; }

        public bool Load { get; private set; }
    }
}
