/*
 * Extends the key-value storage with a checklist, an id, status flags and a storage type, plus
 * generators that turn the stored values into JSON, custom data, text messages and a short
 * designation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Contracts.Presentation;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IChecklistStorage : IInTouchStorage
	{
        ILocalStringProvider LocaleProvider { get; }

        string KeyPrefix { get; }

        object Id { get; }

		IChecklist Checklist { get; }

		bool Sent { get; set; }

		bool Valid { get; set; }

		bool Confirmed { get; set; }

		StorageType Type { get; }

		bool IsEmpty { get; }

		string FileName { get; }

		/// <summary>
		/// Both type parameters are constrained to reference types, so int and other value types
		/// cannot be used directly.
		/// </summary>
		bool TryGetValue<TKey, TValue>(TKey key, out TValue value)
			where TKey : class
			where TValue : class;

		bool TryRemove<TKey, TValue>(TKey key, out TValue value)
			where TKey : class
			where TValue : class;

		Task<string> GenerateCustomDataJsonAsync();

        Task<ChecklistResult> GenerateCustomDataAsync(FileType fileType, bool clear, bool sent);

		/// <summary>
		/// maxMessageLength defaults to 500 and maxDesignationLength to 20; the result is a
		/// sequence, so one storage can yield several messages.
		/// </summary>
		IEnumerable<string> GenerateTextMessages(int maxMessageLength = 500, string defaultMessage = null);

		string GenerateDesignation( int maxDesignationLength = 20 );
		string GetItemKey(IChecklistItem checklistItem);
		string GetItemValue(IChecklistItem checklistItem);

        IChecklistStorage Clone(object id);

		(bool HasValue, object Value) GetValueOrDefault(IChecklistItem item, ICheckListDataItem checkListDataItem);
		(bool HasValue, T Value) GetValueOrDefault<T>(IChecklistItem item, ICheckListDataItem checkListDataItem);

		Task DeleteAsync();

		void Reload();

        /// <summary>
        /// Scope returns a storage for a sub-checklist under a scope string; ContainsPrefix and
        /// ClearPrefix each take a key prefix string.
        /// </summary>
        IChecklistStorage Scope(IChecklist subChecklist, string scope);

        bool ContainsPrefix(string prefix);

        void ClearPrefix(string prefix);
	}
}
