/*
 * Represents a checklist item that opens a nested checklist. LoadAsync finds the sub-checklist by
 * number in the configuration and scopes the parent checklist's storage to it with the item's
 * Matchcode. Validity and border color are computed from that scoped storage's Confirmed, Valid
 * and IsEmpty flags. The constructor chains SubChecklistStorage to IsChecklistValid and that to
 * ChecklistBorderColor, and running the open command re-raises IsChecklistValid. Save and clear do
 * nothing, and no property is storable, so this item never becomes dirty itself.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels;

using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Xamarin.Forms;
using Extensions = Pelbevio.InTouch.XForms.Utils.Extensions;

/// <summary>
/// ViewModel for a <see cref="IChecklistItemSubChecklistViewModel"/>.
/// </summary>
public class ChecklistItemSubChecklistViewModel : ChecklistItemViewModel, IChecklistItemSubChecklistViewModel
{
    private IChecklistStorage subChecklistStorage;

    private string subChecklistDesignation;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChecklistItemSubChecklistViewModel"/> class.
    /// </summary>
    /// <param name="viewModelContext">The view model context</param>
    public ChecklistItemSubChecklistViewModel(IViewModelContext viewModelContext)
        : base(viewModelContext)
    {
        // The command runs the async navigation method below.
        this.OpenSubChecklistCommand = new CustomCommand(this.ExecuteOpenSubChecklistCommandAsync);

        // Registers IsChecklistValid as dependent on SubChecklistStorage, and ChecklistBorderColor
        // as dependent on IsChecklistValid, so bindings to these computed properties are refreshed
        // with their sources.
        this.PropertyChangedUpstreamDownStream.Add(nameof(this.SubChecklistStorage), new List<string> { nameof(this.IsChecklistValid) });
        this.PropertyChangedUpstreamDownStream.Add(nameof(this.IsChecklistValid), new List<string> { nameof(this.ChecklistBorderColor) });
    }

    /// <inheritdoc />
    public IChecklistStorage SubChecklistStorage
    {
        get
        {
            return this.subChecklistStorage;
        }

        private set
        {
            this.SetValue(ref this.subChecklistStorage, value, nameof(this.SubChecklistStorage));
        }
    }

    /// <inheritdoc />
    public string SubChecklistDesignation
    {
        get
        {
            return this.subChecklistDesignation;
        }

        private set
        {
            this.SetValue(ref this.subChecklistDesignation, value, nameof(this.SubChecklistDesignation));
        }
    }

    /// <inheritdoc />
    public Color ChecklistBorderColor
    {
        get
        {
            // Comparing with true treats a null storage or null checklist as not empty and not
            // mandatory.
            var subChecklistStorageIsEmpty = this.SubChecklistStorage?.IsEmpty == true;
            var isMandatory = this.SubChecklistStorage?.Checklist?.IsMandatory == true;
            var waitingFor = this.IsChecklistValid;

            // An empty sub-checklist shows Accent when mandatory and Warning otherwise; a filled
            // one shows Positive when valid and Negative otherwise. Each color falls back to white
            // when the resource key is missing.
            if (subChecklistStorageIsEmpty)
            {
                // checklist is empty

                return
                    isMandatory
                    ? DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Accent", Color.White)
                    : DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Warning", Color.White);
            }
            else
            {
                return
                    waitingFor
                    ? DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Positive", Color.White)
                    : DictionaryUtility.ResolveValueFromDictionary(Application.Current.Resources, "Color.Negative", Color.White);
            }
        }
    }

    /// <inheritdoc />
    public bool IsChecklistValid
    {
        get
        {
            // With no storage (no sub-checklist number, or none found) the item counts as valid.
            var isChecklistValid = true;

            var subChecklistStorage = this.SubChecklistStorage;

            if (subChecklistStorage != null)
            {
                // Examples: confirmed and valid gives true; confirmed, invalid and filled gives
                // false; unconfirmed or empty and not mandatory gives true; unconfirmed and
                // mandatory gives false.
                isChecklistValid = (subChecklistStorage.Confirmed && subChecklistStorage.Valid) || ((subChecklistStorage.IsEmpty || !subChecklistStorage.Confirmed) && !(subChecklistStorage.Checklist is { } checklist && checklist.IsMandatory));
            }

            return isChecklistValid;
        }
    }

    /// <inheritdoc />
    public ICustomCommand OpenSubChecklistCommand { get; }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    /// <returns>Async task.</returns>
    public override Task LoadAsync()
    {
        // A missing item or a number of 0 skips loading, leaving SubChecklistStorage null.
        var subChecklistNumber = this.ChecklistItem?.SubChecklist ?? 0;

        if (subChecklistNumber > 0)
        {
            var subChecklist = this.ViewModelContext.ConfigurationProvider.Configuration.GetChecklistByNumber(subChecklistNumber);
            if (subChecklist != null)
            {
                this.SubChecklistDesignation = subChecklist.Designation;

                // The nested checklist's answers are read through storage scoped from the parent
                // checklist's storage with this item's Matchcode.
                this.SubChecklistStorage = this.ChecklistViewModel.ChecklistStorage.Scope(subChecklist, this.ChecklistItem?.Matchcode);
            }
        }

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
    protected override bool CheckInternal(bool rationale)
    {
        // Unlike the string item, HasErrors is not updated here.
        return this.IsChecklistValid;
    }

    protected override bool IsPropertyStorable(string propertyName)
    {
        return false;
    }

    /// <summary>
    /// Click on open sub checklist
    /// </summary>
    private async Task ExecuteOpenSubChecklistCommandAsync()
    {
        // Once ShowChecklistAsync completes, IsChecklistValid is raised, so it and the chained
        // border color are recomputed from the storage's current flags.
        await this.ViewModelContext.NavigationService.ShowChecklistAsync(this.SubChecklistStorage);

        this.OnPropertyChanged(nameof(this.IsChecklistValid));
    }
}
