using System;
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the general checklist dialog.
    /// </summary>
    public interface IGeneralChecklistInteraction
    {
        /// <summary>
        /// Fired when the user presses details for a checklist entry.
        /// </summary>
        event EventHandler<ValueEventArgs<IChecklist>> ShowDetails;

        /// <summary>
        /// Updates the list of checklist entries.
        /// </summary>
        /// <param name="checklists">The list of checklists to display.</param>
        void Update(IEnumerable<IChecklist> checklists);
    }
}
