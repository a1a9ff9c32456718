/*
 * Key-value storage with typed get and put pairs for int, bool, string, double and nullable date,
 * plus files stored under keys, SaveAsync and clearing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IInTouchStorage
	{
		DateTime CreationTime { get; }

		bool ContainsKey(string key);

		bool DeleteKey(string key);

		/// <summary>
		/// The getters take a defValue parameter that defaults to 0, false, null, 0 and null, while
		/// ContainsKey checks for a key separately.
		/// </summary>
		int GetInt(string key, int defValue = 0);

		void PutInt(string key, int value);

		bool GetBool(string key, bool defValue = false);

		void PutBool(string key, bool value);

		void PutString(string key, string value);

		string GetString(string key, string defValue = null);

		void PutDouble(string key, double value);

		double GetDouble(string key, double defValue = 0);

		void PutDate(string key, DateTime? value);

		DateTime? GetDate(string key, DateTime? defValue = null);

		/// <summary>
		/// key and ignoreParents are optional, so a bare call passes null and false.
		/// </summary>
		IEnumerable<IFileEx> GetFilesCollection(string key = null, bool ignoreParents = false);

		void AddFileToCollection(string key, IFile file);

		IFileEx GetFile(string key);

		void PutFile(string key, IFile file);

		Task DeleteFileAsync(string key, IFile file);

		Task SaveAsync();

		Task ClearStorageAsync();
	}
}
