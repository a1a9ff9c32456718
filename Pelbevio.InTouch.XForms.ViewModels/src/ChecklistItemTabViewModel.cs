namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels;

using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

/// <summary>
/// ViewModel for a <see cref="IChecklistItemTabViewModel"/>.
/// </summary>
public class ChecklistItemTabViewModel : ChecklistItemViewModel, IChecklistItemTabViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ChecklistItemTabViewModel"/> class.
    /// </summary>
    /// <param name="viewModelContext">The view model context</param>
    public ChecklistItemTabViewModel(IViewModelContext viewModelContext)
        : base(viewModelContext)
    {
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    /// <returns>Async task.</returns>
    public override Task LoadAsync()
    {
        // A tab only groups items, has no value of its own and always passes its check.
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
    /// Nothing on a tab is stored, so its property changes never trigger autosave.
    /// </summary>
    protected override bool IsPropertyStorable(string propertyName)
    {
        return false;
    }
}
