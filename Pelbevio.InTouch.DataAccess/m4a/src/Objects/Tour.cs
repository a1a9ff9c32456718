using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    ///     Implementiert die Stationsliste einer Tour.
    /// </summary>
    public class Tour : ITour
    {
        private IEnumerable<IStation> stations;
        private TourStatus status;

        /// <summary>
        ///     Gibt oder setzt die Id.
        /// </summary>
        public int Id { get; set; }


        /// <summary>
        ///     Gibt zurueck/setzt die Nummer welches die Tour ineindeutig im Carlo identifiziert.
        /// </summary>
        public Int64 CarloTourNr { get; set; }


        /// <summary>
        ///     Gibt die Id des Vehicle welcher dieser Tour zugeorndnet ist.
        /// </summary>
        public int VehicleId { get; set; }

        /// <summary>
        ///     Gibt zur?ck/setzt die Beschreibung der Tour.
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        ///     Gibt zur?ck/setzt den Status der Tour.
        /// </summary>
        public TourStatus Status
        {
            // The status setter also relinks the vehicle when the tour ends or goes inactive.
            get { return status; }
            set
            {
                // The value is stored before any check, so it is kept even when no vehicle is
                // linked.
                status = value;
                // Without a vehicle, no relinking is done.
                if (Vehicle == null)
                    return;

                // Only Beendet and Inaktiv trigger relinking; every other status just stores the
                // value.
                if (value != TourStatus.Beendet && value != TourStatus.Inaktiv)
                    return;

                ((Vehicle)Vehicle).UpdateParent(
                    Vehicle.VehicleSessions.First(
                        vs =>
                            vs.Vehicle == Vehicle));
            }
        }


        /// <summary>
        ///     Gibt den Anhaenger wo die Tour zugeordnet ist.
        /// </summary>
        public string Trailer { get; set; }

        /// <summary>
        /// Wenn True, dann wurden Daten geändert die zur den Mobilen gesendet werden sollen.
        /// </summary>
        public bool Changed { get; set; }


        /// <summary>
        ///     Gibt zurueck den aktuellen Status/states der Stationen, welche zugeordnet sind dieser Tour.
        /// </summary>
        public IEnumerable<IStationStatus> StationStatuses { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt das Fahrzeug wo die Tour zugeordnet ist.
        /// </summary>
        public IVehicle Vehicle { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt den Tourstatus.
        /// </summary>
        public IEnumerable<ITourStatus> TourStatuses { get; set; }


        /// <summary>
        /// Gibt den Zeitpunkt der letzen Änderung an
        /// </summary>
        public DateTime LastChangeTimestamp { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt die zugeordnete Faehrer-X
        /// </summary>
        public int? Driver1Id { get; set; }

        /// <summary>
        ///     Gibt zur?ck/setzt die zugeordnete Faehrer-Y
        /// </summary>
        public int? Driver2Id { get; set; }

        /// <summary>
        ///     Gibt zur?ck/setzt die zugeordnete Faehrer-Z
        /// </summary>
        public int? Driver3Id { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt zusaetzliche Informationen von InTouch.
        /// </summary>
        public ITourExtraInfo ExtraInfo { get; set; }


        /// <summary>
        ///     Gibt die Stationen dieser Tour zur?ck.
        /// </summary>
        public IEnumerable<IStation> Stations => stations ?? (stations = new List<IStation>(0));

        /// <summary>
        /// Gibt an, ob die Tour zum Mobil gesent werden soll.
        /// </summary>
        public bool NeedsConfirmation { get; set; }

        /// <summary>
        /// Gibt es die Id des CarLO-Tour.
        /// </summary>
        public long CarloReferenceNumber { get; set; }

        public DateTime? PlannedFrom { get; set; }
        public DateTime? PlannedTo { get; set; }
        public DateTime? LocalPlannedTo { get; set; }
        public DateTime? LocalPlannedFrom { get; set; }

        /// <summary>
        /// Links the tour to the vehicle, sorts stations by Cycle and links each station back to
        /// this tour.
        /// </summary>
        public void UpdateParent(IVehicle vehicle)
        {
            Vehicle = vehicle;
            // Stations are sorted before linking so callers see them in Cycle order; equal Cycle
            // values keep their previous order, as OrderBy is stable.
            stations = Stations.OrderBy(s => s.Cycle).ToList();
            // Every station must be a Station, or the cast throws.
            foreach (var station in Stations)
            {
                ((Station)station).UpdateParent(this);
            }
        }
        // Members of the current service contracts that the M4A server does not send.
        public IEnumerable<ICheckListData> CheckListData { get; set; }
        public TourReceiptStatus StatusReceipt { get; set; }
    }
}
