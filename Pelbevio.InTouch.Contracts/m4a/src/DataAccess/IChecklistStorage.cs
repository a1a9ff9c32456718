using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using System.Collections.Generic;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Key-value storage for one checklist. Finished and Valid are nullable, so a null value means
    /// not yet decided. Changed can only be read.
    /// </summary>
    public interface IChecklistStorage : IInTouchStorage
    {
        IChecklist Checklist { get; }

        /// <summary>
        /// If the checklist selection was finished
        /// </summary>
        bool? Finished { get; set; }

        /// <summary>
        /// If the checklist was changed
        /// </summary>
        bool Changed { get; }

        /// <summary>
        /// If the checklist was valid
        /// </summary>
        bool? Valid { get; set; }

        /// <summary>
        /// Generates the Custom data to invoke as string in url for deeplinking.
        /// </summary>
        /// <param name="clear">The clear setting.</param>
        /// <returns>The custom data in string.</returns>
        string GenerateCustomData(bool clear = false);

        /// <summary>
        /// Generates the text messages.
        /// </summary>
        /// <param name="localeProvider">The string provider.</param>
        /// <param name="maxMessageSize">The max size of the message. Default 500 characters.</param>
        /// <returns>The generated messages in enumerator</returns>
        IEnumerable<string> GenerateTextMessages(ILocalStringProvider localeProvider, int maxMessageSize = 500);

        /// <summary>
        /// Gets the check list item key.
        /// </summary>
        /// <param name="checklistItem">The check list item.</param>
        /// <returns>The key  in string</returns>
        string GetItemKey(IChecklistItem checklistItem);

        /// <summary>
        /// Gets the value text of the check list item.
        /// </summary>
        /// <param name="checklistItem">The check list item.</param>
        /// <param name="localeProvider">The string provider.</param>
        /// <returns>The value text</returns>
        string GetItemValue(IChecklistItem checklistItem, ILocalStringProvider localeProvider);
    }
}
