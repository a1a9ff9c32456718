using System;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    /// Implementiert die Kontrollliste
    /// </summary>
    public class InTouchConfigurationChecklist : IChecklist
    {
        /// <summary>
        /// Gibt die Nummer des Kontrollisten-Hauptdatensatzes an
        /// </summary>
        public Int64 Number { get; private set; }

        /// <summary>
        /// Gibt den Matchcode an
        /// </summary>
        public String Matchcode { get; private set; }

        /// <summary>
        /// Gibt die Beschreibung der Position an
        /// </summary>
        public String Designation { get; private set; }

        /// <summary>
        /// Gibt an, das das Ausfüllen der Kontrollliste erforderlich ist.
        /// </summary>
        public bool IsMandatory { get; private set; }

        /// <summary>
        /// Gibt die Liste von Kontrolllistepositionen an
        /// </summary>
        public IChecklistItem[] Items { get; private set; }

        /// <summary>
        /// Gibt den string-Repräsentant dieses Objektes zurück.
        /// </summary>
        public override string ToString()
        {
            // Only Number and Matchcode are shown; a null Matchcode prints as an empty gap.
            return String.Format("Checklist Number {0} Matchcode {1}", Number, Matchcode);
        }
        // Members of the current service contracts that the M4A server does not send.
        public Pelbevio.InTouch.InTouchService.Contracts.IntouchChecklistFormatType IntouchChecklistFormat { get; set; }
        public bool XmlFile { get; set; }
    }
}
