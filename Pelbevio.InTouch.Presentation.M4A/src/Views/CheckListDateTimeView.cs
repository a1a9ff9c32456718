/*
 * Presents a date, time or combined checklist field as a label, a text value and
 * pick-date/pick-time buttons. The view does not show pickers itself: button clicks raise
 * DatePickerRequest or TimePickerRequest with the current value, and the host calls
 * SetDateTimeByPicker with the result. Type decides which buttons are visible and how UpdateValue
 * formats currentValue. Type should therefore be set before ReadData, so that the loaded value is
 * formatted.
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
    using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.Presentation.Common;

    public class CheckListDateTimeView : ChecklistBaseView
    {
        private TextView designationView;

        private TextView valueView;

        private DateTime currentValue;

        private ChecklistFieldType type;

        public CheckListDateTimeView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public CheckListDateTimeView(Context context)
            : base(context)
        {
        }

        public CheckListDateTimeView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CheckListDateTimeView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public event Action<DateTime, CheckListDateTimeView> DatePickerRequest;

        public event Action<DateTime, CheckListDateTimeView> TimePickerRequest;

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

        public ChecklistFieldType Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
                // Only the three listed types change button visibility; any other value leaves the
                // buttons as they were.
                switch (type)
                {
                    case ChecklistFieldType.DateTime:
                        FindViewById(Resource.Id.CheckListDateTimeView_PickDate).Visibility = ViewStates.Visible;
                        FindViewById(Resource.Id.CheckListDateTimeView_PickTime).Visibility = ViewStates.Visible;
                        break;

                    case ChecklistFieldType.Date:
                        FindViewById(Resource.Id.CheckListDateTimeView_PickDate).Visibility = ViewStates.Visible;
                        FindViewById(Resource.Id.CheckListDateTimeView_PickTime).Visibility = ViewStates.Gone;
                        break;

                    case ChecklistFieldType.Time:
                        FindViewById(Resource.Id.CheckListDateTimeView_PickDate).Visibility = ViewStates.Gone;
                        FindViewById(Resource.Id.CheckListDateTimeView_PickTime).Visibility = ViewStates.Visible;
                        break;
                }
            }
        }

        public override void ReadData(IChecklistStorage storage)
        {
            // When nothing is stored, the current time is the default, so an untouched field is
            // saved with the moment it was first read.
            this.currentValue = storage.GetDate(this.Number.ToString(), DateTime.Now).GetValueOrDefault();
            UpdateValue();
        }

        public void SetDateTimeByPicker(DateTime date)
        {
            // The year tells which picker delivered the value. A year below 2000 is treated as a
            // time-only result, so only hour and minute are taken and the date part is kept.
            // Otherwise the date is taken and the existing hour and minute are kept. Seconds
            // become zero in both cases. For example, with a current value of 5 March 2021 14:30,
            // a picked date of 9 April 2021 yields 9 April 2021 14:30.
            if (date.Year < 2000)
            {
                this.currentValue = new DateTime(currentValue.Year, currentValue.Month, currentValue.Day, date.Hour, date.Minute, 0);
            }
            else
            {
                this.currentValue = new DateTime(date.Year, date.Month, date.Day, currentValue.Hour, currentValue.Minute, 0);
            }

            UpdateValue();
        }

        public override void WriteData(IChecklistStorage storage)
        {
            storage.PutDate(this.Number.ToString(), this.currentValue);
        }

        /// <summary>
        /// Date and time always hold a value, so this field never fails the mandatory check.
        /// </summary>
        public override bool CheckMandatory()
        {
            return true;
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            this.designationView = FindViewById<TextView>(Resource.Id.CheckListDateTimeView_Designation);
            this.valueView = FindViewById<TextView>(Resource.Id.CheckListDateTimeView_Value);
            // The click handlers only forward to the picker request events; nothing happens if no
            // host has subscribed.
            FindViewById(Resource.Id.CheckListDateTimeView_PickDate).Click += this.ShowDatePicker;
            FindViewById(Resource.Id.CheckListDateTimeView_PickTime).Click += this.ShowTimePicker;
        }

        private void ShowDatePicker(object sender, EventArgs eventArgs)
        {
            DatePickerRequest?.Invoke(currentValue, this);
        }
        
        private void ShowTimePicker(object sender, EventArgs eventArgs)
        {
            TimePickerRequest?.Invoke(currentValue, this);
        }

        private void UpdateValue()
        {
            // Uses the current culture's short date and time patterns. For a type outside these
            // three, the text is left unchanged.
            switch (Type)
            {
                case ChecklistFieldType.DateTime:
                    this.valueView.Text = $"{currentValue.ToShortDateString()} {currentValue.ToShortTimeString()}";
                    break;

                case ChecklistFieldType.Date:
                    this.valueView.Text = currentValue.ToShortDateString();
                    break;

                case ChecklistFieldType.Time:
                    this.valueView.Text = currentValue.ToShortTimeString();
                    break;
            }
        }
    }
}
