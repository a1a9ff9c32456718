using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Collections.Generic;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Typed key-value store in which every getter returns its default when the key is missing.
    /// Changes may need Save to be kept.
    /// </summary>
    public interface IInTouchStorage
    {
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
        /// Gets the collection of files with given key.
        /// </summary>
        /// <param name="key">The key, that references a collection of guids to files.</param>
        /// <returns>Collection of files with given key.</returns>
        IEnumerable<IFileEx> GetFilesCollection(string key = null);

        /// <summary>
        /// Adds the file to the collection with given key.
        /// </summary>
        /// <param name="key">The key that references a collection of guids to files.</param>
        /// <param name="file">The file.</param>
        void AddFileToCollection(string key, IFile file);

        /// <summary>
        /// Gets the signature file.
        /// </summary>
        /// <param name="key">The key, that references the file's guid</param>
        /// <returns>File, that references signature.</returns>
        IFile GetFile(string key);

        /// <summary>
        /// Puts the file.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="file">The file.</param>
        void PutFile(string key, IFile file);

        /// <summary>
        /// Deletes the file with given key and reference.
        /// </summary>
        /// <param name="key">The key that references a collection of guids to files.</param>
        /// <param name="file">The file to be removed.</param>
        void DeleteFile(string key, IFile file);

        /// <summary>
        /// Persists the current values.
        /// </summary>
        void Save();

        /// <summary>
        /// Removes all stored values.
        /// </summary>
        void Clear();
    }
}
