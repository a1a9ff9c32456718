using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.InTouch.Presentation.M4A.Views;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// Handler for checklist items.
    /// </summary>
    internal class ChecklistHandler
    {
        /// <summary>
        /// Holds the activity.
        /// </summary>
        private readonly Activity activity;

        /// <summary>
        /// Holds the event helper.
        /// </summary>
        private readonly IChecklistEventHelper eventHelper;

        /// <summary>
        /// Holds the checklist.
        /// </summary>
        private IChecklist checklist;

        /// <summary>
        /// Holds the storage.
        /// </summary>
        private IChecklistStorage storage;

        /// <summary>
        /// Holds the checklist base views.
        /// </summary>
        private readonly IDictionary<long, ChecklistBaseView> checklistBaseViews = new Dictionary<long, ChecklistBaseView>();

        /// <summary>
        /// Holds the dirty property for the structure.
        /// </summary>
        private bool dirtyStruct = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistHandler"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="eventHelper">The event helper.</param>
        public ChecklistHandler(Activity activity, IChecklistEventHelper eventHelper)
        {
            this.activity = activity;
            this.eventHelper = eventHelper;
        }

        /// <summary>
        /// Gets or sets the storage.
        /// </summary>
        /// <value>
        /// The storage.
        /// </value>
        public IChecklistStorage Storage
        {
            get
            {
                return this.storage;
            }

            set
            {
                this.storage = value;
                this.SetData();
            }
        }

        /// <summary>
        /// Gets or sets the checklist.
        /// </summary>
        /// <value>
        /// The checklist.
        /// </value>
        public IChecklist Checklist
        {
            get
            {
                return this.checklist;
            }

            set
            {
                if (this.checklist == value)
                {
                    return;
                }

                // The structure is rebuilt only when the number, item count or a layout-relevant
                // item property differs; a value-only change keeps the existing views.
                bool dirty = this.dirtyStruct || this.checklist == null || this.checklist.Number != value.Number ||
                             this.checklist.Items.Length != value.Items.Length;

                // Items are compared by index, so the same items in a different order count as a
                // change.
                for (int i = 0; !dirty && i < value.Items.Length; i++)
                {
                    IChecklistItem item1 = this.checklist.Items[i];
                    IChecklistItem item2 = value.Items[i];

                    dirty = item1.IsMandatory != item2.IsMandatory ||
                            item1.FieldType != item2.FieldType ||
                            item1.Designation != item2.Designation ||
                            item1.Number != item2.Number ||
                            item1.Position != item2.Position ||
                            item1.ValuesForEnumeration != item2.ValuesForEnumeration;
                }

                if (!dirty)
                {
                    return;
                }

                this.checklist = value;
                // Marks the views for recreation; they are only rebuilt by the next RebuildStruct.
                this.dirtyStruct = true;
            }
        }

        /// <summary>
        /// Gets or sets the padding.
        /// </summary>
        /// <value>
        /// The padding.
        /// </value>
        public int Padding { get; set; } = -1;

        /// <summary>
        /// Creates the needed structure for the checklist views.
        /// </summary>
        /// <param name="parent">The parent of the view.</param>
        /// <param name="force">If value is set to true a recreation of the structure is forced.</param>
        public void RebuildStruct(ViewGroup parent, bool force)
        {
            // Passing force rebuilds even when the structure is unchanged.
            if (!force && !this.dirtyStruct)
            {
                return;
            }

            // Only the lookup is cleared; views already added to a parent stay there unless the
            // caller removes them.
            this.checklistBaseViews.Clear();

            if (this.checklist != null)
            {
                // Views are added in Position order regardless of the order of the item array.
                foreach (IChecklistItem item in this.checklist.Items.OrderBy(i => i.Position))
                {
                    // CreateCheckListView returns null for unhandled field types, which would fail
                    // on the next line.
                    ChecklistBaseView view = this.CreateCheckListView(item);
                    view.IsMandatory = item.IsMandatory;
                    // Mandatory fields get a trailing asterisk in their label.
                    view.Designation = !view.IsMandatory ? item.Designation : item.Designation + "*";
                    view.Number = item.Number;

                    // The default of -1 leaves the padding from the layout unchanged.
                    if (this.Padding >= 0)
                    {
                        view.SetPadding(this.Padding, this.Padding, this.Padding, this.Padding);
                    }

                    // Keyed by item number; a duplicate number replaces the earlier view in the
                    // lookup, though both stay in the parent.
                    this.checklistBaseViews[item.Number] = view;
                    parent.AddView(view);
                }
            }

            this.dirtyStruct = false;
        }

        /// <summary>
        /// Updates the views.
        /// </summary>
        public void Update()
        {
            foreach (CheckListImageView imageView in this.checklistBaseViews.Values.Where(v => v is CheckListImageView).Cast<CheckListImageView>())
            {
                imageView.UpdateDesignation();
            }
        }

        /// <summary>
        /// Sets the data to each field.
        /// </summary>
        public void SetData()
        {
            foreach (ChecklistBaseView view in this.checklistBaseViews.Values)
            {
                // Storage must be set before this runs; it is called from the Storage setter, so
                // views built later are not filled until SetData runs again.
                view.ReadData(this.Storage);
            }

            // Validation here never moves focus.
            this.Storage.Valid = this.Validation(false);
        }

        /// <summary>
        /// Reads the data from the views and place them in storage.
        /// </summary>
        /// <param name="focus">If value is true the focus is set to the first invalid view.</param>
        public void ReadData(bool focus)
        {
            foreach (ChecklistBaseView view in this.checklistBaseViews.Values)
            {
                view.WriteData(this.Storage);
            }

            // Validity is computed before saving, so the stored flag matches the data written.
            this.Storage.Valid = this.Validation(focus);
            this.Storage.Save();
        }

        /// <summary>
        /// Checks the validation of all views.
        /// </summary>
        /// <param name="focus">If value is true the focus is set to the first invalid view.</param>
        /// <returns>Returns true if all views are valid, else false is returned.</returns>
        public bool Validation(bool focus)
        {
            // ReSharper disable once SuggestVarOrType_Elsewhere
            View firstInvalidView = null;
            bool valid = true;

            // Mandatory items come from the checklist in storage, which may differ from the
            // checklist the views were built from.
            foreach (IChecklistItem item in this.Storage.Checklist.Items.Where(i => i.IsMandatory))
            {
                ChecklistBaseView view;
                if (this.checklistBaseViews.TryGetValue(item.Number, out view))
                {
                    // Only the first invalid view clears valid; later failures do nothing more
                    // once it is set.
                    if (!view.CheckMandatory() && firstInvalidView == null)
                    {
                        firstInvalidView = view;
                        valid = false;
                    }
                }
                else
                {
                    // ReSharper disable once RedundantLogicalConditionalExpressionOperand
                    valid = valid && (!item.IsMandatory || !string.IsNullOrWhiteSpace(this.Storage.GetItemValue(item, null)));
                }
            }

            if (focus)
            {
                // Focus only moves when asked and when some view failed.
                firstInvalidView?.RequestFocus();
            }

            return valid;
        }

        /// <summary>
        /// Creates information based on an checklist item.
        /// </summary>
        /// <param name="item">The checklist item.</param>
        /// <returns>Returns an instance of <see cref="ChecklistBaseView"/> based on <paramref name="item"/> is created.</returns>
        private ChecklistBaseView CreateCheckListView(IChecklistItem item)
        {
            // Copied into a local so the click lambdas below use this item's number.
            long itemNumber = item.Number;
            switch (item.FieldType)
            {
                case ChecklistFieldType.Boolean:
                    return (ChecklistBaseView)this.activity.LayoutInflater.Inflate(Resource.Layout.CheckListBooleanView, null);
                case ChecklistFieldType.Character:
                case ChecklistFieldType.Integer:
                case ChecklistFieldType.Real:
                case ChecklistFieldType.MemoText:
                    CheckListStringView stringView = (CheckListStringView)this.activity.LayoutInflater.Inflate(Resource.Layout.CheckListStringView, null);
                    stringView.Type = item.FieldType;
                    // String fields write to storage as soon as they lose focus, not only on
                    // ReadData.
                    stringView.FocusChanged += this.StringViewFocusChanged;
                    return stringView;
                case ChecklistFieldType.DateTime:
                case ChecklistFieldType.DateUtc:
                case ChecklistFieldType.TimeUtc:
                    CheckListDateTimeView dateTimeView = (CheckListDateTimeView)this.activity.LayoutInflater.Inflate(Resource.Layout.CheckListDateTimeView, null);
                    dateTimeView.Type = item.FieldType;
                    dateTimeView.DatePickerRequest += this.eventHelper.OnDatePicker;
                    dateTimeView.TimePickerRequest += this.eventHelper.OnTimePicker;
                    return dateTimeView;
                case ChecklistFieldType.Enumeration:
                    CheckListComboView comboView = (CheckListComboView)this.activity.LayoutInflater.Inflate(Resource.Layout.CheckListComboView, null);
                    // The combo shows ValuesForDisplay, while the structural check compares
                    // ValuesForEnumeration.
                    comboView.SetItems(item.ValuesForDisplay);
                    return comboView;
                case ChecklistFieldType.Image:
                    CheckListImageView imageView = (CheckListImageView)this.activity.LayoutInflater.Inflate(Resource.Layout.CheckListImageView, null);
                    imageView.TakePictureClick += (s, a) => this.eventHelper.TakePictureAction(itemNumber);
                    imageView.OpenGalleryClick += (s, a) => this.eventHelper.OpenGalleryAction(itemNumber);
                    return imageView;
                case ChecklistFieldType.Signature:
                    CheckListSignatureView signView = (CheckListSignatureView)this.activity.LayoutInflater.Inflate(Resource.Layout.CheckListSignatureView, null);
                    signView.SignClick += (s, a) => this.eventHelper.SignAction(itemNumber);
                    return signView;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Handles the FocusChanged event of the CheckListStringView instances.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Instance containing the event data.</param>
        private void StringViewFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            // Ignores focus loss before storage is set, and writes only when focus is lost.
            if (sender is CheckListStringView view && !e.HasFocus && this.Storage != null)
            {
                view.WriteData(this.Storage);
            }
        }
    }
}
