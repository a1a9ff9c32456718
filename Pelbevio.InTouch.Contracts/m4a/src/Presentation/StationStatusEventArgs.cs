/*
 * Carries a station together with its new status and detail XML. The station is passed on to
 * StationEventArgs.
 */
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class StationStatusEventArgs : StationEventArgs
    {
        public StationStatusEventArgs(
            IPresentationStation station,
            StationStatus stationStatus,
            string detailXml)
            : base(station)
        {
            this.StationStatus = stationStatus;
            this.StationDetailXml = detailXml;
        }

        public StationStatus StationStatus { get; private set; }

        /// <summary>
        /// Unlike the status, this property has a public setter, so handlers can replace the XML.
        /// </summary>
        public string StationDetailXml { get; set; }
    }
}
