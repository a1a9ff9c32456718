/*
 * Presents a yes/no checklist field as a label plus a check box inside the layout this view is
 * inflated from. The value travels through IChecklistStorage under the field's Number as a string
 * key. ReadData loads the check state, defaulting to unchecked when nothing is stored, and
 * WriteData saves it back.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using System;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Contracts.DataAccess;
    using Pelbevio.InTouch.Presentation.Common;

    public class CheckListBooleanView : ChecklistBaseView
    {
        private TextView designationView;

        private CheckBox valueView;

        public CheckListBooleanView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public CheckListBooleanView(Context context)
            : base(context)
        {
        }

        public CheckListBooleanView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CheckListBooleanView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public override string Designation
        {
            get
            {
                return designationView.Text;
            }

            set
            {
                designationView.Text = value;
            }
        }
        
        public override void ReadData(IChecklistStorage storage)
        {
            valueView.Checked = storage.GetBool(this.Number.ToString(), false);
        }

        public override void WriteData(IChecklistStorage storage)
        {
            storage.PutBool(this.Number.ToString(), valueView.Checked);
        }

        /// <summary>
        /// A check box always holds a value, so the mandatory check passes whether it is ticked or
        /// not.
        /// </summary>
        public override bool CheckMandatory()
        {
            return true;
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            // Designation, ReadData and WriteData all use these views, so none of them may be
            // called before inflation finishes.
            designationView = FindViewById<TextView>(Resource.Id.CheckListBooleanView_Designation);
            valueView = FindViewById<CheckBox>(Resource.Id.CheckListBooleanView_Value);
        }
    }
}
