using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// Represents view model for displaying a segment graphic.
    /// Implements the <see cref="ChecklistItemViewModel" />
    /// Implements the <see cref="IChecklistItemSegmentViewModel" />
    /// </summary>
    /// <seealso cref="ChecklistItemViewModel" />
    /// <seealso cref="IChecklistItemSegmentViewModel" />
    public class ChecklistItemSegmentViewModel : ChecklistItemViewModel, IChecklistItemSegmentViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistItemSegmentViewModel" /> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public ChecklistItemSegmentViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the position of the segment.
        /// </summary>
        /// <value>
        /// The position of the segment.
        /// </value>
        public ChecklistSegmentPosition ChecklistSegmentPosition { get; set; }

        #endregion

        #region Methods

        /// <inheritdoc />
        public override Task LoadAsync()
        {
            // A divider holds no value, so loading, saving and clearing have nothing to do and
            // finish at once.
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override Task SaveAsync(bool force = false)
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override bool CheckInternal(bool rationale)
        {
            // A divider can never be incomplete, so it always passes the mandatory check, whatever
            // the rationale flag.
            return true;
        }

        /// <inheritdoc />
        public override Task ClearAsync()
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override bool IsPropertyStorable(string propertyName)
        {
            // Nothing on a divider is persisted; returning false keeps every property change out
            // of storage.
            return false;
        }

        #endregion
    }
}
