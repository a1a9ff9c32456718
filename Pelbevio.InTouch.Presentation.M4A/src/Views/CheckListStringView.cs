/*
 * Presents a free-text or numeric checklist field as a label plus an edit box. Type picks the
 * keyboard input type for the edit box, and the value is read and written as a string under the
 * field's Number in IChecklistStorage. Focus changes of the edit box are re-raised as FocusChanged
 * with this view as sender, so a host can react when the user enters or leaves the field.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using System;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.Presentation.Common;

    public class CheckListStringView : ChecklistBaseView
    {
        private TextView designationView;

        private EditText valueView;
        private ChecklistFieldType type;

        public CheckListStringView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public CheckListStringView(Context context)
            : base(context)
        {
        }

        public CheckListStringView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CheckListStringView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public event EventHandler<View.FocusChangeEventArgs> FocusChanged;

        public override string Designation
        {
            get
            {
                return designationView.Text;
            }

            set
            {
                designationView.Text = value;
                designationView.Hint = value;
            }
        }

        public ChecklistFieldType Type
        {
            get
            {
                return type;
            }
            
            set
            {
                // Setting the same type again returns early and leaves the input type untouched.
                // Assigning a value equal to the field's initial default is ignored as well, so
                // the edit box keeps the input type from its layout.
                if (this.type == value)
                {
                    return;
                }

                this.type = value;

                switch (this.type)
                {
                    case (ChecklistFieldType.Number):
                        this.valueView.InputType = InputTypes.ClassNumber;
                        break;
                    case (ChecklistFieldType.Decimal):
                        // Decimal adds the decimal flag to the number class so a separator can be
                        // typed. Neither numeric type sets the signed flag.
                        this.valueView.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        break;
                    case (ChecklistFieldType.String):
                        this.valueView.InputType = InputTypes.ClassText;
                        break;
                }
            }
        }

        public override void ReadData(IChecklistStorage storage)
        {
            this.valueView.Text = storage.GetString(this.Number.ToString(), null);
        }

        public override bool CheckMandatory()
        {
            // Whitespace-only text counts as empty, so the field fails and its label turns red.
            if(!string.IsNullOrWhiteSpace(this.valueView.Text))
            {
                this.designationView.SetTextColor(Color.Black);
                return true;
            }

            designationView.SetTextColor(Color.Red);
            return false;
        }

        public override void WriteData(IChecklistStorage storage)
        {
            // The text is saved as typed, including an empty string; numeric types are not
            // converted.
            storage.PutString(this.Number.ToString(), this.valueView.Text);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            this.designationView = FindViewById<TextView>(Resource.Id.CheckListStringView_Designation);
            this.valueView = FindViewById<EditText>(Resource.Id.CheckListStringView_Value);

            this.valueView.FocusChange += this.ValueViewFocusChange;
        }

        private void ValueViewFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            FocusChanged?.Invoke(this, e);
        }
    }
}
