using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    ///     Implementiert einen Frachtpunkt
    /// </summary>
    public class Station : IStation
    {
        private IEnumerable<IPosition> positions;
        private IEnumerable<ILoadingUnit> loadingUnits;
        private IEnumerable<IStation> associatedStations;

        /// <summary>
        ///     Gibt oder setzt die Id.
        /// </summary>
        public int Id { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt den TourId welcher dieser Station zugeordnet ist.
        /// </summary>
        public Int32 TourId { get; set; }

        /// <summary>
        ///     Gibt an um welchen Transportanweisungen es sich handelt.
        /// </summary>
        public Int64 TaNr { get; set; }

        /// <summary>
        ///     Gibt die Positionen welche zu dieser Station gehoeren zurueck.
        /// </summary>
        public IEnumerable<IPosition> Positions => positions ?? (positions = new List<IPosition>(0));

        /// <summary>
        ///     Gibt die zugeordneten Ladeeinheiten  zurueck.
        /// </summary>
        public IEnumerable<ILoadingUnit> LoadingUnits => loadingUnits ?? (loadingUnits = new List<ILoadingUnit>(0));

        /// <summary>
        ///     Gibt alle Stationen zurueck, welche dieser Station zugeordnet sind.
        ///     Diese Eigenschaft kommt automatisch von InTouch.
        /// </summary>
        public IEnumerable<IStation> AssociatedStations => associatedStations ?? GenerateAssociatedStations();

        /// <summary>
        /// Die CarLo-Id die zusaetzliche dieser Station zugeordnet sind.
        /// </summary>
        public long[] AssociatedStationsIds { get; set; }

        /// <summary>
        /// Gibt die Liste von Auftragsnummern an
        /// </summary>
        public Int64[] TransportOrders { get; set; }


        /// <summary>
        ///     Gibt zurueck/setzt die zugeordnete Tour.
        /// </summary>
        public ITour Tour { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt den Status der Nachricht.
        /// </summary>
        public IEnumerable<IStationStatus> StationStatuses { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt zusaetzliche Informationen von InTouch.
        /// </summary>
        public IStationExtraInfo ExtraInfo { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt vordefinierte Berichtswerte.
        /// </summary>
        public IReportValue[] DefaultReportValues { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt das Typ der Konfiguration
        /// </summary>
        public long? ConfigurationType { get; set; }

        /// <summary>
        /// Gibt zur?ck/setzt der Namen der Konfiguration
        /// </summary>
        public string ConfigurationName { get; set; }


        /// <summary>
        ///     Gibt zur?ck/setzt ob ein Problem gemeldet wurde.
        /// </summary>
        public Boolean? ProblemReported { get; set; }


        //===========Fields Stammdatensammlung==============================================

        #region ExtraFields

        /// <summary>
        ///     Gibt zurueck/setzt Station status.
        /// </summary>
        public StationStatus Status { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Adresslaendercodefeld der Packstueckstammdaten.
        /// </summary>
        public String Country { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Adressplz der Stammdaten.
        /// </summary>
        public String Zip { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Adressort der Stammdaten.
        /// </summary>
        public String City { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Adressstrasse der Stammdaten.
        /// </summary>
        public String Street { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Kontaktpersonfeld der Stammdaten.
        /// </summary>
        public String ContactName { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Kontkarttelefonfeld der Stammdaten.
        /// </summary>
        public String ContactTelephone { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Kontktmobilfeld der Stammdaten.
        /// </summary>
        public String ContactMobile { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Kontaktfirmafeld der Stammdaten.
        /// </summary>
        public String ContactCompany { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Tourempostionsfaartfeld der Stammdaten.
        /// </summary>
        public Int16 Cycle { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Vonzeitstammdatenfeld der Stammdaten.
        /// </summary>
        public DateTime? PlannedFrom { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Bisdatumstammdatenfeld der Stammdaten.
        /// </summary>
        public DateTime? PlannedTo { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Vonzeitstammdatenfeld der Stammdaten.
        /// </summary>
        public DateTime? LocalPlannedFrom { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Bisdatumstammdatenfeld der Stammdaten.
        /// </summary>
        public DateTime? LocalPlannedTo { get; set; }


        //========================Station==========================

        /// <summary>
        ///     Gibt zurueck/setzt das Stationenartfeld.
        /// </summary>
        public StationType Type { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Stationenartfeld.
        /// </summary>
        public Int16 Group { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Stationenstammdatenartfeld.
        /// </summary>
        public IDetailXml Detail { get; set; }

        /// <summary>
        ///     Gibt zurueck/setzt das Stationenstammdatenartfeld.
        /// </summary>
        public IDetailXml SignatureData { get; set; }

        /// <summary>
        /// Wenn True, dann wurden Daten geändert die zur den Mobilen gesendet werden sollen.
        /// </summary>
        public bool Changed { get; set; }

        /// <summary>
        /// gibt die geographie Breite an
        /// </summary>
        public decimal? Latitude { get; set; }

        /// <summary>
        /// gibt die geographie Länge an
        /// </summary>
        public decimal? Longitude { get; set; }

        /// <summary>
        /// Gibt die Id der Station auf dem CarLO
        /// </summary>
        public long CarloStationId { get; set; }

        /// <summary>
        /// Gibt die zweite beschreibungszeile an
        /// </summary>
        public string DescLine2 { get; set; }

        /// <summary>
        /// Gibt die beschreibung zeilen in einem Array an
        /// </summary>
        public string[] DescLines { get; set; }

        /// <summary>
        /// Gibt das Gewicht der Station mit ALLEN Unterstationen und Ladekapazitäten an
        /// </summary>
        public int? Weight { get; set; }

        /// <summary>
        /// Gibt die Station Wab1 an.
        /// </summary>
        public string Wab1 { get; set; }

        /// <summary>
        /// Gibt die Station Wab2 an.
        /// </summary>
        public string Wab2 { get; set; }

        /// <summary>
        /// Gibt die Station Beschriftung an.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Gibt die Station Beschreibungszeile1 an.
        /// </summary>
        public string DescLine1 { get; set; }

        public DateTime? CreationTimestamp { get; set; }

        public DateTime? LastChangeTimestamp { get; set; }

        #endregion

        /// <summary>
        /// Links this station to its tour and then each position and loading unit to this station.
        /// </summary>
        public void UpdateParent(ITour tour)
        {
            Tour = tour;
            // Turning the sequence into an array first keeps the objects stable, so a lazily built
            // sequence is not rebuilt on each pass and the updated items are the ones kept.
            positions = positions?.ToArray();
            if (this.positions != null)
                foreach (var posistion in this.Positions)
                {
                    ((Position)posistion).UpdateParent(this);
                }
            
            
            // Every loading unit must be a LoadingUnit, or the cast throws; a null collection is
            // skipped.
            loadingUnits = loadingUnits?.ToArray();
            if (this.loadingUnits != null)
                foreach (var loadingUnit in this.LoadingUnits)
                {
                    ((LoadingUnit)loadingUnit).UpdateParent(this);
                }
        }




        /// <summary>
        ///     Gibt den string-Repraesentant dieses Objektes zurueck.
        /// </summary>
        public override string ToString()
        {
            // Null ConfigurationType and ConfigurationName print as empty text.
            return string.Format("Station id {0} Type: {1} TaNr {2} CarloId {3} Status {4} Configuration {5} {6}", Id,
                Type, TaNr, CarloStationId, Status, ConfigurationType, ConfigurationName);
        }

        /// <summary>
        /// Needs Tour to be set, usually by UpdateParent, or reading Tour.Stations throws.
        /// </summary>
        private IEnumerable<IStation> GenerateAssociatedStations()
        {
            var stations = Tour.Stations;

            // Explicit ids win: each id must match a station of the same tour by CarloStationId,
            // otherwise First throws.
            if (AssociatedStationsIds != null && 0 < AssociatedStationsIds.Length)
            {
                associatedStations = AssociatedStationsIds.Select(
                    associatedStationsId =>
                        Tour.Stations.First(
                            st =>
                                st.CarloStationId == associatedStationsId))
                    .OrderBy(s => s.PlannedFrom)
                    .ToArray();
            }
            else if(Type == StationType.Beladung || Type == StationType.Entladung)
            {
                // Ladestation->Entladestation
                var associatedStation = stations.FirstOrDefault(s =>
                    (s.Group == Group) && s.Type != Type);

                // Without ids, a loading or unloading station is paired with the first station of
                // the same Group that has another Type; with none found the result is empty.
                associatedStations = associatedStation != null ? new[] {associatedStation} : new IStation[0];
            }
            else
            {
                // Other station types have no associated stations.
                associatedStations = new IStation[0];
            }

            // The result is cached, so later changes to ids or to the tour's stations are not
            // picked up once this has run.
            return associatedStations;
        }
        // Members of the current service contracts that the M4A server does not send.
        public IEnumerable<ICheckListData> CheckListData { get; set; }
        public bool? PreventNewStatus { get; set; }
        public bool? PreventScan { get; set; }
        public IEnumerable<long> TransportOrdersAll { get; set; }
    }
}
