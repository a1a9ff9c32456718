/*
 * Holds a checklist item's answer as separate date and time values, both starting at the current
 * moment. LoadAsync fills them from the stored value, and SaveAsync merges them back into one
 * DateTime written under the item's number. Only Date and Time are reported as storable, and the
 * item always passes its check.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class ChecklistItemDateTimeViewModel : ChecklistItemViewModel, IChecklistItemDateTimeViewModel
    {
        private DateTime date = DateTime.Now;

        private TimeSpan time = DateTime.Now.TimeOfDay;

        public ChecklistItemDateTimeViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        public DateTime Date
        {
            get => date;
            set => SetValue(ref date, value);
        }

        public TimeSpan Time
        {
            get => time;
            set => SetValue(ref time, value);
        }

        public override Task LoadAsync()
        {
            DateTime loadedDateTime = Read(Date);
            // MinValue and MaxValue are treated as "no stored answer", so the current-moment
            // defaults are kept.
            if (loadedDateTime != DateTime.MinValue && loadedDateTime != DateTime.MaxValue)
            {
                Date = loadedDateTime;
                Time = loadedDateTime.TimeOfDay;
            }

            return Task.CompletedTask;
        }

        public override Task SaveAsync(bool force = false)
        {
            if (IsDirty || force)
            {
                // The day comes from Date and the clock from Time, truncated to whole seconds: a
                // Time of 14:30:15.5 is stored as 14:30:15 on Date's day, whatever time Date
                // itself carries.
                var value = new DateTime(Date.Year, Date.Month, Date.Day, Time.Hours, Time.Minutes, Time.Seconds);
                // Null-conditional access means nothing is written when there is no parent
                // checklist or storage.
                ChecklistViewModel?.ChecklistStorage?.PutDate(Number.ToString(), value);
            }

            return Task.CompletedTask;
        }

        public override Task ClearAsync()
        {
            Date = DateTime.Now;
            // Read after Date is assigned, so both properties share a single "now".
            Time = Date.TimeOfDay;

            return Task.CompletedTask;
        }

        protected override bool CheckInternal(bool rationale)
        {
            return true;
        }

        protected override bool IsPropertyStorable(string propertyName)
        {
            return propertyName == nameof(Date) || propertyName == nameof(Time);
        }
    }
}
