/*
 * Stores a checklist's answers as string entries keyed by item number, with Sent, Valid and
 * Confirmed kept as extra entries under fixed tags. From these entries it builds the forms the app
 * sends: a ChecklistResult or its JSON, text messages of bounded length, and a short designation.
 * Sub-checklists get their own ChecklistStorage through Scope, cached per scope name and saved to
 * a sibling file. BuildResult pulls in their answers, and GenerateCustomDataAsync clears and saves
 * them along with this one.
 */
using Newtonsoft.Json;

using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataStorage
{
    /// <summary>
    /// The answers to one checklist, stored under the item numbers; the state flags are stored
    /// under their own tags. A sub-checklist (Scope) keeps its answers in a file of its own beside
    /// this one, its KeyPrefix naming the scope; they are sent and cleared with this one's.
    /// </summary>
    internal class ChecklistStorage : InTouchStorage, IChecklistStorage
    {
        /// <summary>
        /// The tags are wrapped in their own markers, so they cannot be mistaken for an item-number
        /// key such as "12". IsEmpty, Clone and the flag properties rely on telling the two kinds
        /// of key apart.
        /// </summary>
        private const string ChecklistStorageSentTag = "SENTChecklistStorageSENT";
        private const string ChecklistStorageValidTag = "VALIDChecklistStorageVALID";
        private const string ChecklistStorageConfirmedTag = "CONFIRMEDChecklistStorageCONFIRMED";

        private static readonly string[] tags = { ChecklistStorageSentTag, ChecklistStorageValidTag, ChecklistStorageConfirmedTag };

        /// <summary>
        /// Field types that never hold an answer under the item number: layout, static content,
        /// drawings and nested lists. AnswerItems skips them for results, messages and
        /// designations.
        /// </summary>
        private static readonly ChecklistFieldType[] noAnswerTypes =
        {
            ChecklistFieldType.HintText, ChecklistFieldType.Image, ChecklistFieldType.Signature, ChecklistFieldType.Sketch, ChecklistFieldType.SubChecklist,
            ChecklistFieldType.SegmentWholeWidth, ChecklistFieldType.SegmentLeftColumn, ChecklistFieldType.SegmentRightColumn,
            ChecklistFieldType.TabPage, ChecklistFieldType.TabGroup, ChecklistFieldType.ItemGroup,
        };

        private readonly string personalFolder;

        /// <summary>
        /// Sub-checklist storages by scope name, created on first use by Scope and held only in
        /// memory. A new instance starts with none, so BuildResult and clearing reach only the
        /// scopes opened on this instance.
        /// </summary>
        private readonly Dictionary<string, ChecklistStorage> scopes = new Dictionary<string, ChecklistStorage>();

        public ChecklistStorage(string path, string personalFolder, IPersistentDictionary<IFileEx, Guid> fileSet, IChecklist checklist, ILocalStringProvider localStringProvider)
            : base(path, personalFolder, fileSet)
        {
            this.FileName = path;
            this.personalFolder = personalFolder;
            this.Checklist = checklist;
            this.LocaleProvider = localStringProvider;
        }

        public ILocalStringProvider LocaleProvider { get; }

        public string KeyPrefix { get; private set; } = string.Empty;

        public object Id { get; internal set; }

        public IChecklist Checklist { get; internal set; }

        public StorageType Type { get; internal set; }

        public string FileName { get; }

        public bool Sent
        {
            get => this.GetBool(ChecklistStorageSentTag);
            set => this.PutBool(ChecklistStorageSentTag, value);
        }

        public bool Valid
        {
            get => this.GetBool(ChecklistStorageValidTag);
            set => this.PutBool(ChecklistStorageValidTag, value);
        }

        public bool Confirmed
        {
            get => this.GetBool(ChecklistStorageConfirmedTag);
            set => this.PutBool(ChecklistStorageConfirmedTag, value);
        }

        /// <summary>
        /// True while no answer (nor file) is stored; the state flags do not count.
        /// </summary>
        public new bool IsEmpty => this.Keys.All(k => tags.Contains(k));

        bool IChecklistStorage.TryGetValue<TKey, TValue>(TKey key, out TValue value)
        {
            value = null;
            // Succeeds only for a string key whose entry is a TValue. The out value is null on
            // every failure, including an entry of the wrong type.
            return key is string k && this.TryGetValue(k, out var keyValue) && (value = keyValue as TValue) != null;
        }

        bool IChecklistStorage.TryRemove<TKey, TValue>(TKey key, out TValue value)
        {
            value = null;
            return key is string k && this.TryRemove(k, out var keyValue) && (value = keyValue as TValue) != null;
        }

        public async Task<string> GenerateCustomDataJsonAsync()
        {
            // A null type leaves each file's own type in place. Unlike GenerateCustomDataAsync, no
            // answers are cleared and Sent is left unchanged.
            this.MarkFilesToSend(null);
            var result = this.BuildResult();
            await this.SaveAsync();
            return result == null ? null : JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// The files of the checklist are sent as fileType; clear drops the answers afterwards and
        /// sent is the new Sent state.
        /// </summary>
        public async Task<ChecklistResult> GenerateCustomDataAsync(FileType fileType, bool clear, bool sent)
        {
            this.MarkFilesToSend(fileType);
            // The result is built before any clearing, so the returned answers survive the Clear
            // below.
            var result = this.BuildResult();
            if (clear)
            {
                this.Clear();
                foreach (var scope in this.scopes.Values)
                {
                    // Each scope has its own file, so each is saved separately; this storage is
                    // saved last, after Sent has been set.
                    scope.Clear();
                    await scope.SaveAsync();
                }
            }

            // Sent is set after Clear, so the flag is stored whatever Clear removed.
            this.Sent = sent;
            await this.SaveAsync();
            return result;
        }

        public IEnumerable<string> GenerateTextMessages(int maxMessageLength = 500, string defaultMessage = null)
        {
            var sb = new StringBuilder();
            foreach (var item in this.AnswerItems())
            {
                // An unanswered item is left out entirely; it is not sent with an empty value.
                if (!this.TryGetValue(item.Number.ToString(), out var keyValue))
                {
                    continue;
                }

                var stringValue = this.GetStringValue(item, keyValue);

                // Flush before an item that would pass the limit; the +1 is the ':' and the +2 the
                // line break. A single item longer than the limit still goes out as one message.
                if (sb.Length > 0 && sb.Length + item.Designation.Length + 1 + stringValue.Length + 2 > maxMessageLength)
                {
                    // Example: with a limit of 500 and 492 characters already buffered, "Km:12000"
                    // plus the line break (10 by the count above) would reach 502. So the 492
                    // characters go out first and "Km" starts the next message.
                    yield return sb.ToString();
                    sb.Clear();
                }

                sb.Append(item.Designation).Append(':').Append(stringValue).AppendLine();
            }

            // A checklist without answers gives the default message (or an empty one).
            yield return sb.Length > 0 ? sb.ToString() : defaultMessage ?? string.Empty;
        }

        /// <summary>
        /// The first text answers, joined, e.g. "B-IT 101, 12000" to tell saved checklists apart.
        /// </summary>
        public string GenerateDesignation(int maxDesignationLength = 20)
        {
            // Unanswered items give "" through GetItemValue and are filtered out together with
            // blank answers. The joined text is cut at the limit, which can split a word or a
            // separator; for example, a limit of 5 turns "B-IT 101, 12000" into "B-IT ".
            var designation = string.Join(", ", this.AnswerItems().Select(this.GetItemValue).Where(v => !string.IsNullOrWhiteSpace(v)));
            return designation.Length > maxDesignationLength ? designation.Substring(0, maxDesignationLength) : designation;
        }

        public string GetItemKey(IChecklistItem checklistItem)
        {
            // Files and drawings are kept under this key; plain answers under the item number.
            return checklistItem.Matchcode + checklistItem.Number;
        }

        public string GetItemValue(IChecklistItem checklistItem)
        {
            return this.TryGetValue(checklistItem.Number.ToString(), out var keyValue) ? this.GetStringValue(checklistItem, keyValue) : string.Empty;
        }

        public IChecklistStorage Clone(object id)
        {
            // The clone's file keeps this storage's file name but lies under the checklist storage
            // path built from Type and id, so every id gets its own folder.
            var path = Path.Combine(FileStorageHelper.GetChecklistStoragePath(Path.Combine(this.Type.ToString(), id.ToString())), Path.GetFileName(this.FileName));
            var clone = new ChecklistStorage(path, this.personalFolder, (IPersistentDictionary<IFileEx, Guid>)this.FileSet, this.Checklist, this.LocaleProvider) { Id = id, Type = this.Type };
            // Answers and Valid are copied, but Sent and Confirmed are not, so the clone starts
            // unsent and unconfirmed. Each entry is a new KeyValue, so later edits to the clone
            // leave this storage untouched. Scopes are not carried over, and nothing is saved
            // here.
            foreach (var keyValue in this.Values.Where(kv => kv.Key != ChecklistStorageSentTag && kv.Key != ChecklistStorageConfirmedTag))
            {
                clone[keyValue.Key] = new KeyValue { Key = keyValue.Key, Value = keyValue.Value };
            }

            return clone;
        }

        /// <summary>
        /// The stored answer typed by the item's field type, else the received default value.
        /// </summary>
        public (bool HasValue, object Value) GetValueOrDefault(IChecklistItem item, ICheckListDataItem checkListDataItem)
        {
            // Picks the value type for each field type; every other type, Enumeration included, is
            // read as a string.
            switch (item.FieldType)
            {
                case ChecklistFieldType.Integer:
                case ChecklistFieldType.Stamp:
                    return this.GetValueOrDefault<int>(item, checkListDataItem);
                case ChecklistFieldType.Float:
                case ChecklistFieldType.Percentage:
                    return this.GetValueOrDefault<double>(item, checkListDataItem);
                case ChecklistFieldType.Boolean:
                    return this.GetValueOrDefault<bool>(item, checkListDataItem);
                case ChecklistFieldType.Date:
                case ChecklistFieldType.Time:
                case ChecklistFieldType.DateTime:
                    return this.GetValueOrDefault<DateTime>(item, checkListDataItem);
                default:
                    return this.GetValueOrDefault<string>(item, checkListDataItem);
            }
        }

        public (bool HasValue, T Value) GetValueOrDefault<T>(IChecklistItem item, ICheckListDataItem checkListDataItem)
        {
            var key = item.Number.ToString();
            if (this.ContainsKey(key))
            {
                object value;
                // Each branch boxes a value of exactly T, so the (T) cast below unboxes without
                // conversion. A missing or unreadable date becomes default(DateTime).
                if (typeof(T) == typeof(DateTime))
                {
                    value = this.GetDate(key) ?? default(DateTime);
                }
                else if (typeof(T) == typeof(int))
                {
                    value = this.GetInt(key);
                }
                else if (typeof(T) == typeof(double))
                {
                    value = this.GetDouble(key);
                }
                else if (typeof(T) == typeof(bool))
                {
                    value = this.GetBool(key);
                }
                else
                {
                    // Every other T goes through Convert.ChangeType with invariant culture. Unlike
                    // the default value further down, a failure here is not caught.
                    value = Convert.ChangeType(this.GetString(key), typeof(T), CultureInfo.InvariantCulture);
                }

                // HasValue is true only for a stored answer; a default value comes back with
                // false, so callers can tell the two apart.
                return (true, (T)value);
            }

            var defaultValue = checkListDataItem?.DefaultValue;
            if (!string.IsNullOrEmpty(defaultValue))
            {
                try
                {
                    // Example: DefaultValue "3.5" on a Float item gives 3.5 whatever the device
                    // culture. "abc" on an Integer item raises FormatException, which is logged,
                    // and the method falls through to default(T).
                    return (false, (T)Convert.ChangeType(defaultValue, typeof(T), CultureInfo.InvariantCulture));
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException)
                {
                    log.Warn($"Default value {defaultValue} of item {item.Number} is no {typeof(T).Name}");
                }
            }

            return (false, default);
        }

        public Task DeleteAsync()
        {
            this.Clear();
            // Only "{FileName}.gz" is deleted, and Path.Combine returns it unchanged when FileName
            // is rooted. The scopes' files are not touched.
            return new FileInfo(Path.Combine(this.personalFolder, this.FileName + ".gz")).DeleteSafelyAsync();
        }

        public void Reload()
        {
            this.Load();
        }

        public IChecklistStorage Scope(IChecklist subChecklist, string scope)
        {
            if (!this.scopes.TryGetValue(scope, out var storage))
            {
                // Example: "tour.json" with scope "A1" becomes "tour_A1.json" in the same folder.
                // Any other extension is replaced by .json.
                var path = Path.Combine(Path.GetDirectoryName(this.FileName) ?? string.Empty, $"{Path.GetFileNameWithoutExtension(this.FileName)}_{scope}.json");
                // KeyPrefix builds up through nesting: a storage with prefix "A1" opening scope
                // "B" gives "A1B". Id and Type are inherited, so a later Clone of the scope lands
                // under the same id folder scheme.
                storage = new ChecklistStorage(path, this.personalFolder, (IPersistentDictionary<IFileEx, Guid>)this.FileSet, subChecklist, this.LocaleProvider)
                {
                    Id = this.Id,
                    Type = this.Type,
                    KeyPrefix = this.KeyPrefix + scope,
                };
                this.scopes[scope] = storage;
            }

            return storage;
        }

        public bool ContainsPrefix(string prefix)
        {
            // Ordinal comparison, so prefix matching does not depend on the current culture.
            return this.Keys.Any(k => k.StartsWith(prefix, StringComparison.Ordinal));
        }

        public void ClearPrefix(string prefix)
        {
            // The matching keys are copied to a list first, so the key set is not being enumerated
            // while entries are removed.
            foreach (var key in this.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
            {
                this.TryRemove(key, out _);
            }
        }

        /// <summary>
        /// The items that carry an answer: no layout, picture or signature items.
        /// </summary>
        private IEnumerable<IChecklistItem> AnswerItems()
        {
            // A null checklist, a null item list or a null item gives no answers instead of
            // throwing.
            return this.Checklist?.Items?.Where(i => i != null && !noAnswerTypes.Contains(i.FieldType)) ?? Enumerable.Empty<IChecklistItem>();
        }

        private void MarkFilesToSend(FileType? fileType)
        {
            // Every file of the checklist is uploaded again with the result.
            foreach (var file in this.GetFilesCollection())
            {
                // Setting Created and Sent false puts each file back at the start of its
                // transmission, so it is uploaded again with the result.
                file.Transmitted = TransmissionStatus.Created;
                file.Sent = false;
                if (fileType.HasValue)
                {
                    file.Type = fileType.Value;
                }
            }
        }

        /// <summary>
        /// Null when no item has an answer, not an empty result.
        /// </summary>
        private ChecklistResult BuildResult()
        {
            var result = new List<CarloFieldValue>();
            foreach (var item in this.AnswerItems())
            {
                if (!this.TryGetValue(item.Number.ToString(), out var keyValue))
                {
                    continue;
                }

                // An enumeration answer is sent as its description; every other answer is sent as
                // the stored string.
                var value = item.FieldType == ChecklistFieldType.Enumeration ? GetEnumerationDescription(item, keyValue.Value) : keyValue.Value;

                // A blank answer is dropped, except for a yes/no answer.
                if (item.FieldType != ChecklistFieldType.Boolean && string.IsNullOrWhiteSpace(value))
                {
                    continue;
                }

                result.Add(new CarloFieldValue { Number = item.Number, Matchcode = item.Matchcode, CarloFieldPropertyPath = item.CarloFieldPropertyPath, Value = value, FieldType = item.FieldType });
            }

            // The answers of its sub-checklists go with the checklist's own.
            result.AddRange(this.scopes.Values.Select(scope => scope.BuildResult()).Where(r => r != null).SelectMany(r => r.Items));
            // The logged count includes answers taken from the scopes.
            log.Debug($"GenerateCustomData {this.Checklist?.Number} {this.Checklist?.Matchcode} items {result.Count}");
            // Returns null rather than an empty result, so callers such as
            // GenerateCustomDataJsonAsync can skip sending.
            return result.Any() ? new ChecklistResult { Number = this.Checklist.Number, Matchcode = this.Checklist.Matchcode, Items = result.ToArray() } : null;
        }

        private static string GetEnumerationDescription(IChecklistItem item, string value)
        {
            // Enumeration options are stored as "value,description". Appending the comma keeps
            // value "1" from matching option "12,...". For example, "2" with option "2,Damaged"
            // gives "Damaged", and with no matching option the raw value is kept.
            var valueWithSeparator = value + ",";
            var enumDescription = item.ValuesForEnumeration?.FirstOrDefault(s => s.StartsWith(valueWithSeparator));
            return string.IsNullOrWhiteSpace(enumDescription) ? value : enumDescription.Substring(valueWithSeparator.Length);
        }

        private string GetStringValue(IChecklistItem item, KeyValue value)
        {
            switch (item.FieldType)
            {
                case ChecklistFieldType.DateTime:
                    var dt = this.GetDate(value.Key);
                    // Dates and times use the current culture's short formats, so message and
                    // designation text depends on the device locale.
                    return dt == null ? string.Empty : $"{dt.Value:d} {dt.Value:t}";
                case ChecklistFieldType.Date:
                    return this.GetDate(value.Key)?.ToString("d") ?? string.Empty;
                case ChecklistFieldType.Time:
                    return this.GetDate(value.Key)?.ToString("t") ?? string.Empty;
                case ChecklistFieldType.Boolean:
                    var boolValue = this.GetBool(value.Key);
                    // Without a string provider the answer shows as True or False.
                    return this.LocaleProvider != null ? this.LocaleProvider.GetString(boolValue ? StringType.Yes : StringType.No) : boolValue.ToString();
                case ChecklistFieldType.Enumeration:
                    return GetEnumerationDescription(item, value.Value);
                default:
                    return value.Value;
            }
        }
    }
}
