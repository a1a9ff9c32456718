/*
 * Keeps a persisted key/value store with string keys. Each entry is a KeyValue record in a
 * concurrent dictionary, which the base class fills from its XML file at construction and writes
 * back on Save. Typed Put methods turn a value into a string and create the record on first use.
 * Typed Get methods parse the string back and fall back to the caller's default when the key is
 * missing or cannot be parsed. Files are stored by reference: an entry whose key starts with the
 * file marker holds a file's Guid, which is resolved through the file set passed in. A collection
 * is made of such entries, each with a file Guid appended to its key.
 */
namespace Pelbevio.InTouch.DataStorage
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

    /// <summary>
    /// Offline storage class.
    /// </summary>
#pragma warning disable SA1649 // File name must match first type name
    internal class InTouchStorage : LocalDictionaryGeneric<KeyValue, string, KeyValue>, IInTouchStorage
#pragma warning restore SA1649 // File name must match first type name
    {
        /// <summary>
        /// The DataFormat used to parse dates.
        /// </summary>
        private const string DataFormat = "yyyyMMddTHHmmssZ";

        /// <summary>
        /// The file marker in front of keys belonging to files.
        /// </summary>
        private const string FileMarker = "#FILE_MARKER#";

        /// <summary>
        /// Field for reference to set of files.
        /// </summary>
        private readonly IDictionary<Guid, IFileEx> fileSet;

        /// <summary>
        /// Gives the base a key selector, a KeyValue factory and an add action that stores or
        /// replaces a record by its Key, with no synchronization context. The base then uses the
        /// default string comparer, so keys are case-sensitive: "Speed" and "speed" are separate
        /// entries.
        /// </summary>
        internal InTouchStorage(string path, string personalFolder, IDictionary<Guid, IFileEx> fileSet)
            : base(path, personalFolder, v => v.Key, () => new KeyValue(), (d, v) => d[v.Key] = v, null)
        {
            this.fileSet = fileSet;
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public int GetInt(string key, int defValue = 0)
        {
            // A missing key and text that int.TryParse rejects both return defValue, for example a
            // value "abc" written by PutString.
            if (this.TryGetValue(key, out KeyValue keyValue) && int.TryParse(keyValue.Value, out int returnedValue))
            {
                return returnedValue;
            }

            return defValue;
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public void PutInt(string key, int value)
        {
            // The first write of a key creates the record and inserts it; later writes reuse the
            // record, so only its Value changes. Like the other Put methods, this changes memory
            // only; the inherited Save writes the file.
            if (!this.TryGetValue(key, out KeyValue keyValue))
            {
                keyValue = this.Create();
                keyValue.Key = key;
                this[key] = keyValue;
            }

            this.SetValue(keyValue, value.ToString());
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public bool GetBool(string key, bool defValue = false)
        {
            // bool.ToString stores "True" or "False", and bool.TryParse ignores case, so "true"
            // also reads back as true.
            if (this.TryGetValue(key, out KeyValue keyValue) && bool.TryParse(keyValue.Value, out bool returnValue))
            {
                return returnValue;
            }

            return defValue;
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public bool IsKeyExist(string key)
        {
            return this.ContainsKey(key);
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public bool DeleteKey(string key)
        {
            // Returns false when the key was absent, so deleting twice is harmless.
            return this.TryRemove(key, out KeyValue _);
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public void PutBool(string key, bool value)
        {
            if (!this.TryGetValue(key, out KeyValue keyValue))
            {
                keyValue = this.Create();
                keyValue.Key = key;
                this[key] = keyValue;
            }

            this.SetValue(keyValue, value.ToString());
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public void PutString(string key, string value)
        {
            if (!this.TryGetValue(key, out KeyValue keyValue))
            {
                keyValue = this.Create();
                keyValue.Key = key;
                this[key] = keyValue;
            }

            this.SetValue(keyValue, value);
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public string GetString(string key, string defValue = null)
        {
            // Only a missing key falls back. A key stored with a null Value returns null, not
            // defValue.
            if (this.TryGetValue(key, out KeyValue keyValue))
            {
                return keyValue.Value;
            }

            return defValue;
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public void PutDouble(string key, double value)
        {
            if (!this.TryGetValue(key, out KeyValue keyValue))
            {
                keyValue = this.Create();
                keyValue.Key = key;
                this[key] = keyValue;
            }

            // The invariant culture keeps '.' as the decimal separator whatever the device
            // culture, so 1.5 is stored as "1.5" and reads back unchanged in GetDouble, which also
            // parses with the invariant culture.
            this.SetValue(keyValue, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public double GetDouble(string key, double defValue = 0)
        {
            if (this.TryGetValue(key, out KeyValue keyValue) && double.TryParse(keyValue.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double returnedValue))
            {
                return returnedValue;
            }

            return defValue;
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public void PutDate(string key, DateTime? value)
        {
            // A null date removes the key, so a later GetDate returns its default.
            if (value == null)
            {
                this.TryRemove(key, out KeyValue _);
                return;
            }

            if (!this.TryGetValue(key, out KeyValue keyValue))
            {
                keyValue = this.Create();
                keyValue.Key = key;
                this[key] = keyValue;
            }

            // The value is converted to universal time and written in whole seconds, so any
            // fraction of a second is lost.
            this.SetValue(keyValue, value.Value.ToUniversalTime().ToString(DataFormat, CultureInfo.InvariantCulture));
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public DateTime? GetDate(string key, DateTime? defValue = null)
        {
            if (this.TryGetValue(key, out KeyValue keyValue)
                && DateTime.TryParseExact(keyValue.Value, DataFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime returnVal))
            {
                // Reverses PutDate: the stored universal time is converted back to local time.
                // Text that does not match the format exactly gives defValue.
                return returnVal.ToLocalTime();
            }

            return defValue;
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public IEnumerable<IFileEx> GetFilesCollection(string key)
        {
            // A null key lists the files of every collection.
            string prefix = FileMarker + key;

            // Every entry whose key is marker+key, alone (a single file put there) or followed by
            // one file Guid, belongs to the collection. The list is snapshotted so the dictionary
            // may change while the caller enumerates.
            foreach (KeyValue keyValue in this.Values.Where(kv => kv.Key.StartsWith(prefix) && (key == null || kv.Key.Length == prefix.Length || Guid.TryParseExact(kv.Key.Substring(prefix.Length), "D", out Guid _))).ToList())
            {
                // Guid.Parse throws if an entry's Value is not a Guid; PutFile always writes one.
                // A Guid that is no longer in the file set is skipped rather than yielded as null.
                var guidKey = Guid.Parse(keyValue.Value);
                if (this.fileSet.TryGetValue(guidKey, out IFileEx returnedFile))
                {
                    yield return returnedFile;
                }
            }
        }

        /// <inheritdoc cref="IInTouchStorage"/>
        public void AddFileToCollection(string key, IFile file)
        {
            // Appends the Guid in its default hyphenated form, which matches the "D" check in
            // GetFilesCollection, so each file gets its own entry under the collection key. Adding
            // the same file twice rewrites the same entry.
            key = key + file.Guid;
            this.PutFile(key, file);
        }

        public IFile GetFile(string key)
        {
            key = FileMarker + key;

            // Returns null both when no entry exists and when the stored Guid is no longer in the
            // file set.
            if (this.TryGetValue(key, out KeyValue keyValue) && this.fileSet.TryGetValue(Guid.Parse(keyValue.Value), out IFileEx returnedFile))
            {
                return returnedFile;
            }

            return null;
        }

        public void PutFile(string key, IFile file)
        {
            key = FileMarker + key;

            if (!this.TryGetValue(key, out KeyValue keyValue))
            {
                keyValue = this.Create();
                keyValue.Key = key;
                this[key] = keyValue;
            }

            // Value is assigned directly rather than through SetValue, so an override of SetValue
            // is not called for file entries. Putting another file under the same key replaces the
            // reference.
            keyValue.Value = file.Guid.ToString();
        }

        public void DeleteFile(string key, IFile file)
        {
            key = FileMarker + key;
            string guidStr = file.Guid.ToString();

            // Entries match on key prefix and stored Guid. This removes the single-file entry and
            // each collection entry for this file, and also entries under longer keys that start
            // with the same text: key "A" also matches "AB". ToList takes a snapshot so entries
            // can be removed while looping. Afterwards the file is asked to delete itself when it
            // is an IFileEx.
            foreach (KeyValue keyValueRemove in
                this.Values.Where(kv => kv.Key.StartsWith(key) && kv.Value == guidStr).ToList())
            {
                KeyValue _;

                this.TryRemove(keyValueRemove.Key, out _);
            }

            (file as IFileEx)?.DeleteAsync();
        }

        /// <summary>
        /// Write value to key/value.
        /// </summary>
        /// <param name="keyValue">The key/value to switch</param>
        /// <param name="strValue">The string value that should be written.</param>
        protected virtual void SetValue(KeyValue keyValue, string strValue)
        {
            // Subclasses can override this to change how the typed Put methods store their text.
            keyValue.Value = strValue;
        }
    }

    /// <summary>
    /// The record that gets serialized. Key also serves as the dictionary key through the
    /// constructor's selector, so changing Key on a stored record does not move it.
    /// </summary>
    public class KeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            return $"Key {this.Key} Value {this.Value}";
        }
    }
}
