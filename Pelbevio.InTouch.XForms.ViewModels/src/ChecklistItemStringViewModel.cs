/*
 * Holds a checklist field's text entry, loads it from checklist storage and writes it back as an
 * int, a double or a string depending on FieldType. LoadAsync reads through the base TryRead with
 * a numeric default for AMOUNT and NUMBER fields, and SaveAsync parses Value with a copy of the
 * current culture, storing the raw text whenever parsing throws. Validation compares Value with
 * the data item's ValidationValue. When a check with rationale fails, it clears the entry,
 * refocuses it and shows an alert on the main thread, and leaving a non-empty entry runs that
 * check.
 */
namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels;

using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

/// <summary>
/// ViewModel for a <see cref="IChecklistItemViewModel"/>.
/// </summary>
public class ChecklistItemStringViewModel : ChecklistItemViewModel, IChecklistItemStringViewModel
{
    /// <summary>
    /// Cultures matched by IetfLanguageTag in SaveAsync whose decimal separator is replaced by the
    /// parent culture's before parsing.
    /// </summary>
    private static readonly HashSet<string> culturesWithWrongDecimalSeparators = new HashSet<string>(new[] { "fr-CH" });

    /// <summary>
    /// Backing fields
    /// </summary>
    private string value = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChecklistItemStringViewModel"/> class.
    /// </summary>
    /// <param name="viewModelContext">The view model context</param>
    public ChecklistItemStringViewModel(IViewModelContext viewModelContext)
        : base(viewModelContext)
    {
    }

    /// <inheritdoc />
    public string Value
    {
        get
        {
            return this.value;
        }

        set
        {
            // Because IsPropertyStorable accepts only Value, this setter is what marks the item
            // dirty and can trigger the base class's auto-save.
            this.SetValue(ref this.value, value, nameof(this.Value));
        }
    }

    /// <inheritdoc />
    public System.Action FocusOnEntry
    {
        // Invoked by Validate on the main thread after a rejected value; if it is null, nothing is
        // focused.
        get;
        set;
    }

    /// <inheritdoc />
    public override bool IsFocusOnEntry
    {
        get => base.IsFocusOnEntry;
        set
        {
            // The old state is read before the base setter runs, so only a real change from
            // focused to unfocused is detected; setting false twice does not revalidate.
            var oldValue = base.IsFocusOnEntry;
            base.IsFocusOnEntry = value;

            // Blank text is not validated here; a missing mandatory value is left to
            // CheckInternal.
            if (!value && oldValue != value && !string.IsNullOrWhiteSpace(this.Value))
            {
                this.Validate(true);
            }
        }
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    /// <returns>Async task</returns>
    public override Task LoadAsync()
    {
        (bool success, object value) result = this.FieldType switch
        {
            ChecklistFieldType.AMOUNT => this.TryRead(defaultValue: 0),
            ChecklistFieldType.NUMBER => this.TryRead(defaultValue: 0.0),
            _ => this.TryRead(this.Value)
        };

        // AMOUNT reads an int and NUMBER a double, each with default 0, and other types read a
        // string with the current Value as default; the boxed result is turned back into text.
        var (success, value) = result;

        // A failed NUMBER read comes back as (false, 0.0); with no configured default value this
        // shows an empty entry rather than "0".
        if (success || this.HasDefaultValue())
        {
            this.Value = value?.ToString() ?? string.Empty;
        }
        else
        {
            this.Value = string.Empty;
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public override Task SaveAsync(bool force = false)
    {
        // Unchanged items are only written when force is set.
        if (this.IsDirty || force)
        {
            if (string.IsNullOrWhiteSpace(this.Value))
            {
                // Blank text removes the key instead of storing an empty string.
                this.ChecklistViewModel?.ChecklistStorage?.DeleteKey(this.Number.ToString());
            }
            else
            {
                try
                {
                    // Cloning gives a writable culture, because changing NumberFormat on the
                    // read-only current culture would throw.
                    var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();

                    if (culturesWithWrongDecimalSeparators.Contains(culture.IetfLanguageTag))
                    {
                        culture.NumberFormat.NumberDecimalSeparator = culture.Parent?.NumberFormat?.NumberDecimalSeparator;
                    }

                    switch (this.FieldType)
                    {
                        case ChecklistFieldType.AMOUNT:
                            this.ChecklistViewModel?.ChecklistStorage?.PutInt(this.Number.ToString(), int.Parse(this.Value, culture));
                            break;
                        case ChecklistFieldType.NUMBER:
                            this.ChecklistViewModel?.ChecklistStorage?.PutDouble(this.Number.ToString(), double.Parse(this.Value, culture));
                            break;
                        default:
                            this.ChecklistViewModel?.ChecklistStorage?.PutString(this.Number.ToString(), this.Value);
                            break;
                    }
                }
                catch
                {
                    // Any parse failure, such as "abc" or "1.5" in an AMOUNT field or an int
                    // overflow, stores the text as a string so the entry is kept.
                    this.ChecklistViewModel?.ChecklistStorage?.PutString(this.Number.ToString(), this.Value);
                }
            }
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public override Task ClearAsync()
    {
        this.Value = string.Empty;

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    protected override bool CheckInternal(bool rationale)
    {
        // isValid is true when the field has an error: mandatory and blank, or non-blank and
        // failing Validate.
        var isValid = (this.IsMandatory && string.IsNullOrWhiteSpace(this.Value)) || (!string.IsNullOrWhiteSpace(this.Value) && !this.Validate(rationale));

        if (this.IsDirty)
        {
            // HasErrors is only updated after a storable change, so untouched fields are not
            // flagged.
            this.HasErrors = isValid;
        }

        // Inverted, so true means the field passed.
        return !isValid;
    }

    protected override bool IsPropertyStorable(string propertyName)
    {
        return propertyName == nameof(this.Value);
    }

    private bool Validate(bool rationale)
    {
        var validationValue = this.CheckListDataItem?.ValidationValue;
        // A blank ValidationValue accepts any text; otherwise an exact ordinal, case-sensitive
        // match is required.
        var isValid = string.IsNullOrWhiteSpace(validationValue) || this.Value == validationValue;

        if (!isValid && rationale)
        {
            // Clearing goes through the Value setter, so it is notified like user input.
            this.Value = string.Empty;

            // Not awaited: Validate returns false before the focus and alert run.
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                this.FocusOnEntry?.Invoke();
                this.ViewModelContext.NavigationService.DisplayMessageAlertAsync(Strings.Dialog_Error_Caption, Strings.Notification_Checklist_Unexpected_Validation_Field_Message);
            });
        }

        return isValid;
    }
}
