/*
 * Base for checklist item view models: holds the item's configuration, the owning checklist view
 * model and an optional parent item, and drives loading, relevance, validation and auto-save.
 * InitAsync runs the subclass's LoadAsync with notifications suppressed, re-enables them on the
 * main thread and then evaluates relevance, so values set while loading neither mark the item
 * dirty nor save. Relevance requires both the item's condition, evaluated by CheckListHelper
 * against storage and checklist data, and the parent's relevance, and parent IsRelevant changes
 * are relayed. After init, a storable property change marks the item dirty, saves the whole
 * checklist when auto-save is on and the item is relevant, and revalidates the checklist.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels;

using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

/// <summary>
/// All ViewModels for checklist item should inherit from this class.
/// </summary>
public abstract class ChecklistItemViewModel : ViewModelBase, IChecklistItemViewModel
{
    /// <summary>
    /// Backing storage fields
    /// </summary>
    private readonly string fallBackGuid = System.Guid.NewGuid().ToString();

    /// <summary>
    /// Backing fields
    /// </summary>
    private IChecklistItemViewModel parent;
    private IChecklistItem checklistItem;
    private bool isFocusOnEntry;
    /// <summary>
    /// The item's own condition result; the IsRelevant getter also requires every ancestor to be
    /// relevant.
    /// </summary>
    private bool isRelevant = true;
    private bool hasErrors;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChecklistItemViewModel"/> class.
    /// </summary>
    /// <param name="viewModelContext">The view model context</param>
    protected ChecklistItemViewModel(IViewModelContext viewModelContext)
        : base(viewModelContext)
    {
        // Notifications stay off until InitAsync finishes, so setting up properties does not save
        // or validate.
        this.SuppressNotification = true;
    }

    /// <inheritdoc />
    public string Guid => this.ChecklistItem?.Guid ?? this.fallBackGuid;

    /// <inheritdoc />
    public virtual bool IsFocusOnEntry
    {
        get
        {
            return this.isFocusOnEntry;
        }

        set
        {
            this.SetValue(ref this.isFocusOnEntry, value, nameof(this.IsFocusOnEntry));

            // Gaining focus records this item as the checklist's last focused one; losing focus
            // does not clear that.
            if (value && this.ChecklistViewModel is { } currentChecklistViewModel)
            {
                currentChecklistViewModel.LastFocusedChecklistItemViewModel = this;
            }
        }
    }

    /// <inheritdoc />
    public virtual IChecklistItemViewModel Parent
    {
        get
        {
            return this.parent;
        }

        set
        {
            // Prevents an item from being its own parent, which would make IsRelevant and Evaluate
            // recurse without end.
            if (this != value)
            {
                // The old parent is unsubscribed before the swap so its changes no longer reach
                // this item.
                this.UnSubscribeParentEvents();

                this.parent = value;

                this.SubscribeParentEvents();
            }
        }
    }

    /// <inheritdoc />
    public bool HasErrors
    {
        get
        {
            return this.hasErrors;
        }

        protected set
        {
            this.SetValue(ref this.hasErrors, value, nameof(this.HasErrors));
        }
    }

    /// <inheritdoc />
    public bool IsRelevant
    {
        get
        {
            if (!this.isRelevant)
            {
                return false;
            }

            // The chain is walked upward on each read; the root item has no parent and counts as
            // relevant.
            return this.Parent?.IsRelevant ?? true;
        }

        internal set
        {
            this.SetValue(ref this.isRelevant, value, nameof(this.IsRelevant));
        }
    }

    /// <inheritdoc />
    public bool IsDirty { get; set; }

    /// <inheritdoc />
    public bool IsMandatory { get; set; }

    /// <inheritdoc />
    public virtual bool IsBoundable => true;

    /// <inheritdoc />
    public FormattedString Designation { get; set; }

    /// <inheritdoc />
    public long Number { get; set; }

    /// <inheritdoc />
    public ChecklistFieldType FieldType { get; set; }

    /// <inheritdoc />
    public virtual IChecklistItem ChecklistItem
    {
        get
        {
            return this.checklistItem;
        }

        set
        {
            this.SetValue(ref this.checklistItem, value, nameof(this.ChecklistItem));
        }
    }

    /// <inheritdoc />
    public IChecklistViewModel ChecklistViewModel { get; set; }

    /// <inheritdoc />
    public ICheckListDataItem CheckListDataItem => this.ChecklistViewModel?.CheckListData?.FirstOrDefault(d => d.Number == this.ChecklistViewModel.Checklist.Number)
                ?.CheckListDataItems?.FirstOrDefault(df => df.Number == this.ChecklistItem.Number);

    /// <inheritdoc />
    public abstract Task LoadAsync();

    /// <inheritdoc/>
    public async Task InitAsync()
    {
        this.SuppressNotification = true;
        try
        {
            await this.LoadAsync();
        }
        finally
        {
            // In finally, so notifications resume even when LoadAsync throws; the flag is reset on
            // the main thread.
            await DeviceEx.InvokeOnMainThreadAsync(() => this.SuppressNotification = false);

            // Evaluating after notifications resume lets a relevance change reach bindings.
            this.Evaluate();
        }
    }

    /// <inheritdoc />
    public abstract Task SaveAsync(bool force = false);

    /// <inheritdoc />
    public bool Check(bool rationale)
    {
        // Relevance is refreshed first; an irrelevant item passes without running CheckInternal,
        // so its errors do not block the checklist.
        this.Evaluate();

        return !this.IsRelevant || this.CheckInternal(rationale);
    }

    /// <inheritdoc />
    public void Evaluate()
    {
        // Ancestors are evaluated first, up to the root, so the parent's IsRelevant is current.
        this.Parent?.Evaluate();

        // When the parent is not relevant, the && skips evaluating this item's condition.
        this.IsRelevant = (this.Parent?.IsRelevant ?? true) && this.ViewModelContext.CheckListHelper.Evaluate(this.ChecklistViewModel?.ChecklistStorage, this.ChecklistViewModel?.CheckListData, this.ChecklistItem?.Condition);
    }

    /// <inheritdoc />
    public abstract Task ClearAsync();

    /// <inheritdoc />
    public virtual Task ClearTempFilesAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Checks if a checklist item is valid
    /// </summary>
    /// <param name="rationale">A value indicating whether the validation has failed or not</param>
    /// <returns>The validation result</returns>
    protected abstract bool CheckInternal(bool rationale);

    /// <summary>
    /// Dispose this instance.
    /// </summary>
    /// <param name="disposing">Is disposing.</param>
    protected override void Dispose(bool disposing)
    {
        // A second Dispose call returns here.
        if (this.IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Suppressed first so clearing the properties below cannot save or validate.
            this.SuppressNotification = true;

            this.UnSubscribeParentEvents();

            this.Parent = null;

            this.ChecklistItem = null;

            this.ChecklistViewModel = null;
        }

        base.Dispose(disposing);
    }

    /// <inheritdoc />
    protected override async void OnPropertyChanged(string propertyName)
    {
        // Read once so the checks and calls below, including those after the await, use the same
        // checklist view model.
        var currentChecklistViewModel = this.ChecklistViewModel;
        // Returns without raising PropertyChanged, so bindings receive no updates while suppressed
        // or after disposal.
        if (this.IsDisposed || this.SuppressNotification || this.ChecklistItem == null || currentChecklistViewModel == null)
        {
            return;
        }

        bool isPropertyStorable = this.IsPropertyStorable(propertyName);

        // |= keeps the item dirty once set; non-storable properties never reset it.
        this.IsDirty |= isPropertyStorable;

        if (isPropertyStorable && this.IsRelevant && currentChecklistViewModel.AutoSave)
        {
            // The whole checklist is saved with force, so every item writes even if unchanged.
            await currentChecklistViewModel.SaveAsync(true);

            if (currentChecklistViewModel.ChecklistStorage != null)
            {
                // An auto-save marks the storage confirmed unless the checklist needs explicit
                // confirmation.
                currentChecklistViewModel.ChecklistStorage.Confirmed = !currentChecklistViewModel.ExplicitConfirm;
            }
        }

        // Validation without rationale does not clear values or show alerts on each change.
        currentChecklistViewModel.Validate(false);

        // The event is raised last, after any save and validation.
        base.OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Check if a checklist item property name is storable
    /// </summary>
    /// <param name="propertyName">The property name</param>
    /// <returns>true or false</returns>
    protected abstract bool IsPropertyStorable(string propertyName);

    /// <summary>
    /// Read value from storage
    /// </summary>
    /// <typeparam name="T">Type of value</typeparam>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Value from storage</returns>
    protected T Read<T>(T defaultValue = default)
    {
        // The success flag is dropped; only the value is returned.
        return this.TryRead(defaultValue).Item2;
    }

    /// <summary>
    /// Read value from storage
    /// </summary>
    /// <typeparam name="T">Type of value</typeparam>
    /// <param name="defaultValue">Default value</param>
    /// <returns>Success, value from storage</returns>
    protected (bool success, T value) TryRead<T>(T defaultValue = default)
    {
        (bool isSuccess, T value) = this.GetValue<T>();
        // A missing value, or a failed read returning the type's default, such as 0, is replaced
        // by defaultValue.
        if (value == null || (!isSuccess && value.Equals(default(T))))
        {
            value = defaultValue;
        }

        // The logged value is the one returned, after any default replacement.
        Log.Debug(string.Format("Read {0} {1}:{2}", this.ChecklistItem.Number, this.ChecklistItem.Designation, value));

        // Example for an int read with default 5: a failed read giving 0 returns (false, 5), while
        // a successful read of 0 stays (true, 0).
        return (isSuccess, value);
    }

    /// <summary>
    /// Checking the checklist has default value
    /// </summary>
    /// <returns>True/False</returns>
    protected bool HasDefaultValue()
    {
        // A default counts as present when its text is non-empty.
        return !string.IsNullOrEmpty(this.CheckListDataItem?.DefaultValue);
    }

    private (bool success, T value) GetValue<T>()
    {
        if (this.CheckListDataItem != null)
        {
            // The session's driver is set on the data item before the storage read.
            this.CheckListDataItem.Driver = this.ViewModelContext.DataRepository?.VehicleSession?.Driver;
        }

        (bool success, T value)? success = this.ChecklistViewModel?.ChecklistStorage?.GetValueOrDefault<T>(this.ChecklistItem, this.CheckListDataItem);

        // A successful read switches the checklist's state to User.
        if (success.HasValue && success.Value.success && this.ChecklistViewModel != null)
        {
            this.ChecklistViewModel.CurrentState = Contracts.Enums.ChecklistState.User;
        }

        // Without a checklist view model or storage the read fails with the type's default.
        return success ?? (false, default(T));
    }

    private void SubscribeParentEvents()
    {
        if (this.Parent is { } currentProperty)
        {
            currentProperty.PropertyChanged += this.OnParentPropertyChanged;
        }
    }

    private void UnSubscribeParentEvents()
    {
        if (this.Parent is { } currentProperty)
        {
            currentProperty.PropertyChanged -= this.OnParentPropertyChanged;
        }
    }

    private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only IsRelevant is relayed, through this item's OnPropertyChanged, so the same
        // suppression, dirty and validation path applies.
        if (e.PropertyName == nameof(this.IsRelevant))
        {
            this.OnPropertyChanged(e.PropertyName);
        }
    }
}
