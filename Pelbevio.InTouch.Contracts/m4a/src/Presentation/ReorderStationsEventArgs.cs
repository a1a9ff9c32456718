/*
 * Carries a new station order as an array.
 */
namespace Pelbevio.InTouch.Contracts.Presentation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ReorderStationsEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves OrderedStations null until a caller sets it.
        /// </summary>
        public ReorderStationsEventArgs()
        {
        }

        public ReorderStationsEventArgs(IEnumerable<IPresentationStation> stations)
        {
            // ToArray snapshots the sequence, so later changes to the source collection are not
            // seen here.
            this.OrderedStations = stations.ToArray();
        }

        public IPresentationStation[] OrderedStations { get; set; }
    }
}
