namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels;

using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

/// <summary>
/// ViewModel for a <see cref="IChecklistItemTabGroupViewModel"/>.
/// </summary>
public class ChecklistItemTabGroupViewModel : ChecklistItemViewModel, IChecklistItemTabGroupViewModel
{
    /// <summary>
    /// Backing fields
    /// </summary>
    private int selectedTab = -1;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChecklistItemTabGroupViewModel"/> class.
    /// </summary>
    /// <param name="viewModelContext">The view model context</param>
    public ChecklistItemTabGroupViewModel(IViewModelContext viewModelContext)
        : base(viewModelContext)
    {
    }

    /// <inheritdoc />
    public int SelectedTab
    {
        get
        {
            return this.selectedTab;
        }

        set
        {
            this.SetValue(ref this.selectedTab, value, nameof(this.SelectedTab));
        }
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    /// <returns>Async task.</returns>
    public override Task LoadAsync()
    {
        // A tab group stores no answer; the selected tab is view state only and is not stored or
        // autosaved.
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public override Task SaveAsync(bool force = false)
    {
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public override Task ClearAsync()
    {
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    protected override bool CheckInternal(bool rationale) => true;

    /// <summary>
    /// Tab changes are never storable, so switching tabs neither dirties nor saves the checklist.
    /// </summary>
    protected override bool IsPropertyStorable(string propertyName)
    {
        return false;
    }
}
