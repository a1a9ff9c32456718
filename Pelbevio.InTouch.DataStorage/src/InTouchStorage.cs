/*
 * Keeps app settings as string entries keyed by KeyValue.Key, with typed Put and Get pairs that
 * convert values to and from text. The getters return the default when a key is missing or its
 * text fails to parse. File references are stored as Guid text under marker-prefixed keys and
 * resolved against FileSet. Each file handed out records this storage in its Usages, and
 * DeleteFileAsync deletes the file once no usage remains. Put methods write through SetValue,
 * which subclasses may override.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataStorage
{
	/// <summary>
	/// App settings storage.
	/// Memomy cache scheme.
	/// - Session data:                                         read/write - memory
	/// - InTouch navitest settings:                            read/write - memory
	/// - Layout settings					                    read/write - memory
	/// - Integrity check values:	read/write - memory/file(disabled)  -  every start check in memory and file
	/// - Copilot, Headless				                        read/write - memory
	/// </summary>
	internal class InTouchStorage : LocalDictionaryGeneric<KeyValue, string, KeyValue>, IInTouchStorage
	{
		/// <summary>
		/// Dates are kept as UTC text: four-digit year, month, day, a literal T, hours, minutes and
		/// seconds, then a Z. Fractions of a second are dropped.
		/// </summary>
		private const string DataFormat = "yyyyMMddTHHmmssZ";
		/// <summary>
		/// Separates file references from plain settings: a file put under key "X" is stored under
		/// the marker followed by "X".
		/// </summary>
		private const string FileMarker = "#FILE_MARKER#";

		protected IDictionary<Guid, IFileEx> FileSet { get; }

		internal InTouchStorage(string path, string personalFolder, IDictionary<Guid, IFileEx> fileSet)
			: base(path, personalFolder, v => v.Key, () => new KeyValue(), (d, v) => d[v.Key] = v)
		{
			FileSet = fileSet;
		}

		#region IInTouchStorage members

		public int GetInt(string key, int defValue = 0)
		{
			if (TryGetValue(key, out var keyValue))
			{
				// Text that fails to parse, such as "abc", yields defValue instead of throwing.
				if (int.TryParse(keyValue.Value, out var val))
				{
					return val;
				}
			}

			return defValue;
		}

		public void PutInt(string key, int value)
		{
			// The entry is created and inserted before SetValue, so SetValue always receives an
			// entry already in the dictionary.
			if (!TryGetValue(key, out KeyValue keyValue))
			{
				keyValue = Create();
				keyValue.Key = key;
				this[key] = keyValue;
			}

			SetValue(keyValue, value.ToString());
		}

		public bool GetBool(string key, bool defValue = false)
		{
			if (TryGetValue(key, out var keyValue))
			{
				// PutBool stores "True" or "False", and bool.TryParse reads both back without
				// regard to case.
				if (bool.TryParse(keyValue.Value, out var val))
				{
					return val;
				}
			}

			return defValue;
		}

		public bool IsKeyExist(string key)
		{
			return ContainsKey(key);
		}

		public bool DeleteKey(string key)
		{
			// Returns false when the key was absent.
			return TryRemove(key, out _);
		}

		public void PutBool(string key, bool value)
		{
			if (!TryGetValue(key, out KeyValue keyValue))
			{
				keyValue = Create();
				keyValue.Key = key;
				this[key] = keyValue;
			}

			SetValue(keyValue, value.ToString());
		}

		public void PutString(string key, string value)
		{
			if (!TryGetValue(key, out KeyValue keyValue))
			{
				keyValue = Create();
				keyValue.Key = key;
				this[key] = keyValue;
			}

			SetValue(keyValue, value);
		}

		public string GetString(string key, string defValue = null)
		{
			if (TryGetValue(key, out var keyValue))
			{
				return keyValue.Value;
			}

			return defValue;
		}

		public void PutDouble(string key, double value)
		{
			if (!TryGetValue(key, out KeyValue keyValue))
			{
				keyValue = Create();
				keyValue.Key = key;
				this[key] = keyValue;
			}

			// Invariant culture on both sides keeps a dot as the decimal mark whatever the device
			// culture, so 1.5 is stored as "1.5" and read back as 1.5.
			SetValue(keyValue, value.ToString(CultureInfo.InvariantCulture));
		}

		public double GetDouble(string key, double defValue = 0d)
		{
			if (TryGetValue(key, out var keyValue))
			{
				if (double.TryParse(keyValue.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var val))
				{
					return val;
				}
			}

			return defValue;
		}

		public void PutDate(string key, DateTime? value)
		{
			// A null date removes the key, so GetDate then returns its default.
			if (!value.HasValue)
			{
				TryRemove(key, out _);
				return;
			}

			if (!TryGetValue(key, out KeyValue keyValue))
			{
				keyValue = Create();
				keyValue.Key = key;
				this[key] = keyValue;
			}

			SetValue(keyValue, value.Value.ToUniversalTime().ToString(DataFormat, CultureInfo.InvariantCulture));
		}

		public DateTime? GetDate(string key, DateTime? defValue = null)
		{
			if (TryGetValue(key, out var keyValue))
			{
				if (DateTime.TryParseExact(keyValue.Value, DataFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var val))
				{
					// AdjustToUniversal reads the text as UTC, matching PutDate's conversion, and
					// ToLocalTime turns it back into local time.
					return val.ToLocalTime();
				}
			}

			return defValue;
		}

		public IEnumerable<IFileEx> GetFilesCollection(string key = null, bool ignoreParents = false)
		{
			string fileMarkerKey = FileMarker + key;
			// Every entry whose key is marker+key, alone (a single file put there) or followed by
			// one file Guid, matches, so key "A" does not return files stored under "AB"; a null key
			// matches all files. ToList copies the matches before the loop yields.
			foreach (var kv in Values.Where(kv => kv.Key.StartsWith(fileMarkerKey) && (key == null || kv.Key.Length == fileMarkerKey.Length || Guid.TryParseExact(kv.Key.Substring(fileMarkerKey.Length), "D", out Guid _))).ToList())
			{
				// Values are Guid text written by PutFile; a Guid no longer present in FileSet is
				// skipped.
				Guid fileGuid = Guid.Parse(kv.Value);
				if (FileSet.TryGetValue(fileGuid, out var file))
				{
					// With ignoreParents set, only files without a Revision are yielded. The usage
					// is recorded only when a file is actually yielded.
					if (!ignoreParents || file.Revision == null)
					{
						file.Usages.Add(this);
						yield return file;
					}
				}
			}
		}

		public void AddFileToCollection(string key, IFile file)
		{
			// Stores under the marker, then key, then the Guid text, which is the form
			// GetFilesCollection(key) matches.
			PutFile($"{key}{file.Guid}", file);
		}

		public IFileEx GetFile(string key)
		{
			string storageKey = FileMarker + key;
			if (TryGetValue(storageKey, out var keyValue))
			{
				if (FileSet.TryGetValue(Guid.Parse(keyValue.Value), out var file))
				{
					file.Usages.Add(this);
					return file;
				}
			}

			return null;
		}

		public void PutFile(string key, IFile file)
		{
			string storageKey = FileMarker + key;
			if (!TryGetValue(storageKey, out KeyValue keyValue))
			{
				keyValue = Create();
				keyValue.Key = storageKey;
				this[storageKey] = keyValue;
			}

			// Points the key at the new Guid without changing the Usages of the file it pointed to
			// before.
			SetValue(keyValue, file.Guid.ToString());
		}

		public async Task DeleteFileAsync(string key, IFile file)
		{
			string fileMarkerKey = FileMarker + key;
			string guidStr = file.Guid.ToString();
			// StartsWith also matches longer keys, so key "A" clears references to this file under
			// "AB" as well as under "A" and its collection entries.
			foreach (var kv in Values.Where(kv => kv.Key.StartsWith(fileMarkerKey) && kv.Value == guidStr).ToList())
			{
				TryRemove(kv.Key, out _);
			}

			if (!(file is IFileEx localFile))
			{
				return;
			}

			localFile.Usages.Remove(this);
			// Other usages keep the file alive, and only the entries are removed.
			if (localFile.Usages.Count > 0)
			{
				return;
			}

			// The revision is cleared and deleted through the same key before this file; the
			// parent link is cleared only when there is no revision.
			var revision = localFile.Revision;
			if (revision != null)
			{
				localFile.Revision = null;
				await DeleteFileAsync(key, revision);
			}
			else if (file.Parent != null)
			{
				file.Parent = null;
			}

			await localFile.DeleteAsync();
		}

		#endregion IInTouchStorage members

		protected virtual void SetValue(KeyValue keyValue, string strValue)
		{
			keyValue.Value = strValue;
		}
	}
}
