/*
 * Keeps the entered values of one checklist in a key-value store keyed by item number, alongside
 * three status flags (finished, valid, changed) kept under fixed tag keys. Any value written
 * through SetValue that differs from the stored one sets Changed. GenerateCustomData later
 * collects the values of mapped items into a JSON result, marks every file for sending, clears
 * Changed and saves. GenerateTextMessages and GetItemValue read the same values back as display
 * text, with text messages split into size-limited chunks.
 */
using Newtonsoft.Json.Linq;

using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelbevio.InTouch.DataStorage
{
    internal class ChecklistStorage : InTouchStorage, IChecklistStorage
    {
        public ChecklistStorage(string path, string personalFolder, IPersistentDictionary<Contracts.ObjectModel.IFileEx, Guid> fileSet, IChecklist checklist)
            : base(path, personalFolder, fileSet)
        {
            Checklist = checklist;
        }

        public IChecklist Checklist { get; internal set; }

        /// <summary>
        /// Tri-state: null means the flag key is absent, so a missing flag never reads as false.
        /// Assigning null deletes the key rather than storing false.
        /// </summary>
        public bool? Finished
        {
            get
            {
                if (!IsKeyExist(ChecklistStorageFinishedTag))
                {
                    return null;
                }

                return GetBool(ChecklistStorageFinishedTag, false);
            }

            set
            {
                if (value.HasValue)
                {
                    PutBool(ChecklistStorageFinishedTag, value.Value);
                }
                else
                {
                    DeleteKey(ChecklistStorageFinishedTag);
                }
            }
        }

        /// <summary>
        /// Cached in the changed field and read from storage only on first access. The setter
        /// writes to storage only when the value differs from the cache, so setting the same value
        /// again costs no write.
        /// </summary>
        public bool Changed
        {
            get
            {
                if (changed == null)
                {
                    changed = GetBool(ChecklistStorageChangedTag, false);
                }

                return changed.Value;
            }
            set
            {
                if (changed == null || changed.Value != value)
                {
                    changed = value;
                    PutBool(ChecklistStorageChangedTag, value);
                }
            }
        }

        /// <summary>
        /// Same tri-state scheme as Finished, under its own tag key.
        /// </summary>
        public bool? Valid
        {
            get
            {
                if (!IsKeyExist(ChecklistStorageValidTag))
                {
                    return null;
                }

                return GetBool(ChecklistStorageValidTag, false);
            }
            set
            {
                if (value.HasValue)
                {
                    PutBool(ChecklistStorageValidTag, value.Value);
                }
                else
                {
                    DeleteKey(ChecklistStorageValidTag);
                }
            }
        }

        #region distributed online interface

        /// <summary>
        /// Values are looked up by item number as text, and enumeration values are translated to
        /// their description before the emptiness check. Checkbox items are kept even with a blank
        /// value; other blank values are skipped. Returns null when nothing qualifies, otherwise a
        /// JSON object with the checklist number, matchcode and item array. With clear false the
        /// Finished flag is reset to unknown. Either way Changed is cleared and the store is saved,
        /// so only a later differing write marks it changed again.
        /// </summary>
        public string GenerateCustomData(bool clear)
        {
            log.DebugFormat("GenerateCustomData {0} {1} {2} clear {3} count {4}", Checklist.Number, Checklist.Matchcode, Checklist.Designation, clear, Count);

            // Every file is set to KO whatever its previous status, which marks it for sending
            // again along with this result.
            foreach (var item in GetFilesCollection(null))
            {
                item.Transmitted = TransmissionStatus.KO;
                log.DebugFormat("GenerateCustomData File mark to send: {0}", item);
            }

            var result = new List<CarloFieldValue>();
            foreach (var item in Checklist.Items.Where(i => i.FieldType != ChecklistFieldType.Label && i.FieldType != ChecklistFieldType.File))
            {
                // An item without a target path has no place in the result, so it is dropped even
                // when a value is stored for it.
                if (string.IsNullOrWhiteSpace(item.CarloFieldPropertyPath))
                {
                    log.WarnFormat("GenerateCustomData item skipped no carlo path {0} {1} {2}", item.Number, item.Matchcode, item.Designation);
                    continue;
                }

                KeyValue keyValue;
                if (TryGetValue(item.Number.ToString(), out keyValue))
                {
                    var value = keyValue.Value;
                    if (item.FieldType == ChecklistFieldType.Enumeration)
                    {
                        value = GetStorageValue(item, value);
                    }

                    if (item.FieldType != ChecklistFieldType.Checkbox && string.IsNullOrWhiteSpace(value))
                    {
                        log.WarnFormat("GenerateCustomData {0} {1} {2} empty value skipped value {3}", item.Number, item.Matchcode, item.FieldType, value);
                    }
                    else
                    {
                        log.DebugFormat("GenerateCustomData {0} {1} {2} value {3}", item.Number, item.Matchcode, item.Designation, value);
                        result.Add(new CarloFieldValue
                        {
                            Number = item.Number,
                            Matchcode = item.Matchcode,
                            CarloFieldPropertyPath = item.CarloFieldPropertyPath,
                            Value = value,
                            FieldType = item.FieldType
                        });
                    }
                }
                else
                {
                    log.WarnFormat("GenerateCustomData value not found for {0} {1} {2}", item.Number, item.Matchcode, item.Designation);
                }
            }

            string resultString = null;
            if (result.Any())
            {
                resultString = JObject.FromObject(new ChecklistResult { Number = Checklist.Number, Matchcode = Checklist.Matchcode, Items = result.ToArray() }).ToString();
            }

            log.DebugFormat("GenerateCustomData {0}", resultString);

            if (!clear)
            {
                Finished = null;
            }

            Changed = false;

            Save();

            return resultString;
        }

        /// <summary>
        /// Builds "Designation:value" lines and yields the accumulated text whenever the next line
        /// would push it past maxMessageSize. The estimate adds 1 for the colon and 2 for the line
        /// break. Example with max 20: a 10-character buffer plus designation "Temp" and value "5"
        /// gives 10+4+1+1+2 = 18, so the line joins the same chunk. A line is always added to an
        /// empty buffer, so one oversized line forms a chunk longer than the limit. Items with no
        /// stored value are left out, and the last chunk is always yielded, so with no values the
        /// result is one empty string.
        /// </summary>
        public IEnumerable<string> GenerateTextMessages(ILocalStringProvider localeProvider, int maxMessageSize)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in Checklist.Items.Where(i => i.FieldType != ChecklistFieldType.Label && i.FieldType != ChecklistFieldType.File))
            {
                KeyValue keyValue;
                if (TryGetValue(item.Number.ToString(), out keyValue))
                {
                    var stringValue = GetStringValue(item.FieldType, keyValue, localeProvider);

                    if (sb.Length > 0 && sb.Length + item.Designation.Length + 1 + stringValue.Length + 2 > maxMessageSize)
                    {
                        yield return sb.ToString();
                        sb.Clear();
                    }

                    sb.Append(item.Designation);
                    sb.Append(':');
                    sb.Append(stringValue);
                    sb.AppendLine();
                }
            }

            yield return sb.ToString();
        }

        /// <summary>
        /// Joins matchcode and number, so "AB" and 12 give "AB12". Stored values are keyed by the
        /// number alone, so this key does not address the store.
        /// </summary>
        public string GetItemKey(IChecklistItem checklistItem)
        {
            return checklistItem.Matchcode + checklistItem.Number;
        }

        /// <summary>
        /// Returns an empty string when nothing is stored under the item's number; otherwise it
        /// returns the same display text used in text messages.
        /// </summary>
        public string GetItemValue(IChecklistItem checklistItem, ILocalStringProvider localeProvider)
        {
            KeyValue keyValue;
            if (TryGetValue(checklistItem.Number.ToString(), out keyValue))
            {
                return GetStringValue(checklistItem.FieldType, keyValue, localeProvider);
            }

            return string.Empty;
        }

        #endregion

        #region Storage

        /// <summary>
        /// Only a real difference in the stored string reaches the base and marks the checklist
        /// changed. The changed flag's own key is excluded: if writing that flag passes through
        /// here, storing Changed = false would otherwise immediately set Changed back to true.
        /// </summary>
        protected override void SetValue(KeyValue keyValue, string strValue)
        {
            if (keyValue.Value != strValue)
            {
                base.SetValue(keyValue, strValue);

                if (keyValue.Key != ChecklistStorageChangedTag)
                {
                    Changed = true;
                }
            }
        }

        #endregion

        #region privates

        /// <summary>
        /// Enumeration entries are matched by the prefix "value,", so value "2" with entry "2,Open"
        /// returns "Open". With no entries, no matching entry or a blank match, the raw value is
        /// returned.
        /// </summary>
        private string GetStorageValue(IChecklistItem item, string value)
        {
            var valueWithSeparator = value + ",";
            var enumDescription = item.ValuesForEnumeration?.FirstOrDefault(s => s.StartsWith(valueWithSeparator));
            if (string.IsNullOrWhiteSpace(enumDescription))
            {
                return value;
            }
            else
            {
                return enumDescription.Substring(valueWithSeparator.Length);
            }
        }

        /// <summary>
        /// Date, time and bool items are reread by key through the typed getters. Dates are
        /// formatted with the current culture's short date and time patterns, and a null date gives
        /// an empty string. Bools become the localized YES/NO strings, or "True"/"False" without a
        /// provider. Every other type returns the raw stored string.
        /// </summary>
        private string GetStringValue(ChecklistFieldType type, KeyValue value, ILocalStringProvider localeProvider)
        {
            switch (type)
            {
                case ChecklistFieldType.DateAndTime:
                    var dt = GetDate(value.Key, null);
                    if (dt == null)
                    {
                        return string.Empty;
                    }

                    return string.Format("{0} {1}", dt.Value.ToString("d"), dt.Value.ToString("t"));
                case ChecklistFieldType.Date:
                    return GetDate(value.Key, null)?.ToString("d") ?? string.Empty;
                case ChecklistFieldType.Time:
                    return GetDate(value.Key, null)?.ToString("t") ?? string.Empty;
                case ChecklistFieldType.Bool:
                    var boolValue = GetBool(value.Key, false);
                    if (localeProvider != null)
                    {
                        return boolValue ? localeProvider.GetString(StringType.YES) : localeProvider.GetString(StringType.NO);
                    }

                    return boolValue.ToString();

                default:
                    return value.Value;
            }
        }

        /// <summary>
        /// Fixed keys under which the three status flags live in the same store as the item values.
        /// </summary>
        private const string ChecklistStorageFinishedTag = "FINISHEDChecklistStorageFINISHED";
        private const string ChecklistStorageValidTag = "VALIDChecklistStorageVALID";
        private const string ChecklistStorageChangedTag = "ChangedChecklistStorageChanged";

        /// <summary>
        /// Cache behind Changed; it stays null until the first read or write.
        /// </summary>
        private bool? changed;
        #endregion
    }
}
