/*
 * Holds a single text choice for a checklist item, picked from a list of display values. LoadAsync
 * restores the stored choice, SaveAsync writes it to the checklist storage when the item is dirty
 * or the save is forced, ClearAsync falls back to the first display value, and CheckInternal flags
 * a mandatory item that has no choice.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// ChecklistItemSelectionViewModel
    /// Implements the <see cref="ChecklistItemViewModel" />
    /// Implements the <see cref="IChecklistItemSelectionViewModel" />
    /// </summary>
    /// <seealso cref="ChecklistItemViewModel" />
    /// <seealso cref="IChecklistItemSelectionViewModel" />
    public class ChecklistItemSelectionViewModel : ChecklistItemViewModel, IChecklistItemSelectionViewModel
    {
        #region Fields

        private string selectedItem;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistItemSelectionViewModel" /> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public ChecklistItemSelectionViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public IEnumerable<string> ValuesForDisplay { get; set; }

        /// <inheritdoc />
        public string SelectedItem
        {
            get => selectedItem;
            set => SetValue(ref selectedItem, value);
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override Task LoadAsync()
        {
            var selectedItem = Read<string>();

            // A null or whitespace stored value leaves the current selection as it is.
            if (!string.IsNullOrWhiteSpace(selectedItem))
            {
                SelectedItem = selectedItem;
            }

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override Task SaveAsync(bool force = false)
        {
            if (IsDirty || force)
            {
                // The storage key is the item's Number as text; nothing is written when there is
                // no checklist or storage.
                ChecklistViewModel?.ChecklistStorage?.PutString(Number.ToString(), SelectedItem);
            }

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override Task ClearAsync()
        {
            // Gives null when the display list is null or empty.
            SelectedItem = ValuesForDisplay?.FirstOrDefault();

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override bool CheckInternal(bool rationale)
        {
            bool hasErrors = IsMandatory && string.IsNullOrWhiteSpace(SelectedItem);

            // HasErrors changes only for dirty items, so an untouched item shows no error, but the
            // return value still reports the result.
            if (IsDirty)
            {
                HasErrors = hasErrors;
            }

            return !hasErrors;
        }

        /// <inheritdoc />
        protected override bool IsPropertyStorable(string propertyName)
        {
            // Only SelectedItem counts as storable.
            return propertyName == nameof(SelectedItem);
        }

        #endregion
    }
}
