/*
 * Holds a checklist definition and its items as read from JSON. The checklist's properties have
 * private setters marked JsonProperty, so Json.NET can fill them while other code can only read
 * them. The item class has public setters. The data model converter creates it whenever a
 * checklist's Items array, typed by interface, is deserialized.
 */
using System.Linq;
using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    public sealed class InTouchConfigurationChecklist : IChecklist
    {
        [JsonProperty]
        public long Number { get; private set; }

        [JsonProperty]
        public string Matchcode { get; private set; }

        [JsonProperty]
        public string Designation { get; private set; }

        [JsonProperty]
        public bool IsMandatory { get; private set; }

        [JsonProperty]
        public bool XmlFile { get; private set; }

        [JsonProperty]
        public IChecklistItem[] Items { get; private set; }

        [JsonProperty]
        public IntouchChecklistFormatType IntouchChecklistFormat { get; private set; }

        public override string ToString()
        {
            // Identifies a checklist by number and matchcode only; items and flags are left out.
            return string.Format("Checklist Number {0} Matchcode {1}", Number, Matchcode);
        }
    }

    internal sealed class InTouchConfigurationChecklistItem : IChecklistItem
    {
        public int Position { get; set; }

        public ChecklistFieldType FieldType { get; set; }

        public string Designation { get; set; }

        public string[] ValuesForEnumeration { get; set; }

        public string[] ValuesForDisplay
        {
            get
            {
                // An enumeration entry may hold several comma-separated parts, and only the text
                // before the first comma is shown. Null, empty and whitespace entries are dropped.
                // A null ValuesForEnumeration yields null, not an empty array. Example: {"Yes,1",
                // " ", "No"} gives {"Yes", "No"}, since an entry with no comma is kept whole.
                return this.ValuesForEnumeration?.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Split(new[] { ',' })[0]).ToArray();
            }
        }

        public bool IsMandatory { get; set; }

        public long Number { get; set; }

        public string Matchcode { get; set; }

        public string CarloFieldPropertyPath { get; set; }

        public string BackgroundImageFileGuid { get; set; }

        public string BackgroundImage { get; set; }

        public string ValidationField { get; set; }

        public int MinAmount { get; set; }

        public int MaxAmount { get; set; }

        public CheckListItemAttachmentKinds AttachmentKinds { get; set; }

        public CheckListItemResultFormats ResultFormats { get; set; }

        public long SubChecklist { get; set; }

        public string Condition { get; set; }

        public string Guid { get; set; }

        public string ParentItemId { get; set; }

        public CheckListItemSketchTools SketchTools { get; set; }

        public CheckListItemSketchInputTypes SketchInputTypes { get; set; }

        public CheckListItemSketchPaperTypes SketchPaperTypes { get; set; }

        public string StampColor { get; set; }

        public string StampSign { get; set; }
    }
}
