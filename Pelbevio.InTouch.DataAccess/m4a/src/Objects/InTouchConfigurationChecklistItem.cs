using System;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    /// Implementiert eine Position der Kontrollliste
    /// </summary>
    public class InTouchConfigurationChecklistItem : IChecklistItem
    {
        /// <summary>
        /// Gibt an welche Stelle die Position auf der Liste hat
        /// </summary>
        public Int32 Position { get; set; }

        /// <summary>
        /// Gibt an welche Art von Feld die Position ist
        /// </summary>
        public ChecklistFieldType FieldType { get; set; }

        /// <summary>
        /// Gibt die Beschreibung der Position
        /// </summary>
        public String Designation { get; set; }

        /// <summary>
        /// Gibt die moeglichen Auswahlwerte der Position an.
        /// </summary>
        public String[] ValuesForEnumeration { get; set; }

        /// <summary>
        ///  Gibt an, ob diese Position verpflichtend ist
        /// </summary>
        public Boolean IsMandatory { get; set; }

        /// <summary>
        /// Gibt die Nummer der Position an
        /// </summary>
        public Int64 Number { get; set; }

        /// <summary>
        /// Gibt den CarLo Matchcode der Position an
        /// </summary>
        public string Matchcode { get; set; }

        /// <summary>
        /// Gibt den Property-Pfad an wodurch der Wert in CarLo zurückverfolgt werden kann.
        /// </summary>
        public string CarloFieldPropertyPath { get; set; }

        /// <summary>
        /// Fuer interne Zwecke: Gibt die zum Anzeigen entsprechenden Beschreibungen zurueck. Der Rueckgabewert kann null sein.
        /// </summary>
        public String[] ValuesForDisplay
        {
            // A null ValuesForEnumeration gives null here rather than an empty array.
            get
            {
                // Blank or whitespace entries are dropped, so the result can be shorter than
                // ValuesForEnumeration and indexes do not line up between the two.
                if (ValuesForEnumeration == null)
                    return null;

                // ReSharper disable once PossibleNullReferenceException
                // ReSharper disable once AssignNullToNotNullAttribute
                return ValuesForEnumeration.Where(s => !String.IsNullOrWhiteSpace(s)).Select(s => s.Split(',')[0]).ToArray();
            }
        }
        // Members of the current service contracts that the M4A server does not send.
        public CheckListItemAttachmentKinds AttachmentKinds { get; set; }
        public string BackgroundImage { get; set; }
        public string BackgroundImageFileGuid { get; set; }
        public string Condition { get; set; }
        public string Guid { get; set; }
        public int MaxAmount { get; set; }
        public int MinAmount { get; set; }
        public string ParentItemId { get; set; }
        public CheckListItemResultFormats ResultFormats { get; set; }
        public CheckListItemSketchInputTypes SketchInputTypes { get; set; }
        public CheckListItemSketchPaperTypes SketchPaperTypes { get; set; }
        public CheckListItemSketchTools SketchTools { get; set; }
        public string StampColor { get; set; }
        public string StampSign { get; set; }
        public long SubChecklist { get; set; }
        public string ValidationField { get; set; }
    }
}
