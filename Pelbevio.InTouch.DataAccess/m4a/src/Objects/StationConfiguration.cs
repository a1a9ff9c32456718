using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    /// Implementiert das Konfiguration für eine Station
    /// </summary>
    public class StationConfiguration : IStationConfiguration
    {
        /// <summary>
        /// Gibt the type eines Auftrages
        /// </summary>
        public long TypeNumber { get; private set; }

        /// <summary>
        /// Die bezeichnung des Typ
        /// </summary>
        public string TypeDescription { get; private set; }

        /// <summary>
        /// Gibt an, welche Signatur beim Entladen angefordert wird
        /// </summary>
        public ActionTrigger SignatureUnloadingAction { get; private set; }

        /// <summary>
        /// Gibt an, welche Signatur beim Beladen angefordert wird
        /// </summary>
        public ActionTrigger SignatureLoadingAction { get; private set; }

        /// <summary>
        /// Gibt an, welche Bild im Bericht verwendet werden soll
        /// </summary>
        public string SignatureImageRef { get; private set; }

        /// <summary>
        /// Gibt an, ob das Erstellen von Signaturen manuel erlaubt ist 
        /// </summary>
        public bool SignatureSetManual { get; private set; }

        /// <summary>
        /// Die Namens von verfügbare Signaturen aufgrund der Kunden
        /// </summary>
        public string[] SignatureData { get; private set; }

        /// <summary>
        /// Gibt die Nummer von der Kontrolleliste beim Laden an
        /// </summary>
        public long LoadingChecklistNumber { get; private set; }

        /// <summary>
        /// Gibt an ob die Anzeige von Kontrolleliste beim Laden bindend ist
        /// </summary>
        public ActionTrigger LoadingChecklistAction { get; private set; }

        /// <summary>
        /// Gibt die Nummer von der Kontrolleliste beim Entladen an
        /// </summary>
        public long UnloadingChecklistNumber { get; private set; }

        /// <summary>
        /// Gibt an ob die Anzeige von Kontrolleliste beim Entladen bindend ist
        /// </summary>
        public ActionTrigger UnloadingChecklistAction { get; private set; }

        /// <summary>
        /// Gibt an, das die Erstellung von Kontrollelisten manuel erlaubt ist
        /// </summary>
        public bool StationChecklistManual { get; private set; }

        /// <summary>
        /// Gibt die Nummer von der Kontrolleliste beim Ladepositionen an
        /// </summary>
        public long LoadingItemsChecklistNumber { get; private set; }

        /// <summary>
        /// Gibt die Nummer von der Kontrolleliste beim Entladepositionen an
        /// </summary>
        public long UnloadingItemsChecklistNumber { get; private set; }
    }
}
