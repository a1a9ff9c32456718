/*
 * Creates checklist storages for stations, tours, positions, ISscc items or a bare checklist, then
 * sends them, clears them, evaluates them or attaches files to them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    using Pelbevio.InTouch.Contracts.ObjectModel;
    using Pelbevio.InTouch.InTouchService.Contracts;

    public interface ICheckListHelper
	{
        IChecklistStorage GetNewChecklistStorage(IStation station);

        IChecklistStorage GetNewChecklistStorage(ITour tour, bool tourEnd);

        IChecklistStorage GetNewChecklistStorage(IPosition position);

        IChecklistStorage GetNewChecklistStorage(IChecklist checklist);

        IEnumerable<IChecklistStorage> GetAvailableChecklistStorages(IChecklist checklist);

		IChecklistStorage GetNewChecklistStorage(ISscc sscc, int ssccStatusNumber);

        IChecklistStorage GetNewChecklistStorage(IStation station, IChecklist checklist);

        Task SendChecklistAsync(IChecklistStorage checkListId, string defaultMessage = null, bool clear = true, bool sent = true);

        /// <summary>
        /// The related object ids default to zero, so callers pass only the ids that apply; clear
        /// and sent default to true, as in SendChecklistAsync.
        /// </summary>
        Task SendBusinessObjectRelatedGeneralChecklistAsync(IChecklistStorage storage, long tourId = 0, long toId = 0, int positionNumber = 0, bool clear = true, bool sent = true);

        /// <summary>
        /// documentCategoryId is nullable but has no default, so callers must always pass it, even
        /// when it is null.
        /// </summary>
        Task<IFileEx> CreateAttachmentAsync(IChecklistStorage checkListId, IChecklistItem checklistItem, string extension, long? documentCategoryId, IFileEx parent = null, bool overwrite = false);

        Task ClearChecklistStorageAsync( IChecklistStorage checkListId );

        /// <summary>
        /// Returns a single boolean for the criteria string tested against the storage and the
        /// supplied checklist data.
        /// </summary>
        bool Evaluate( IChecklistStorage checkListStorage, IEnumerable<ICheckListData> checkListData, string criteria );
	}
}
