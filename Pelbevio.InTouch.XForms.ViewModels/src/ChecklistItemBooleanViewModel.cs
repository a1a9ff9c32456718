/*
 * A yes/no checklist field that reads its stored value (false when none) on load, writes it under
 * the item's number when dirty or forced, and turns off on clear.
 */
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// A yes/no checklist field, shown as a switch.
    /// </summary>
    public class ChecklistItemBooleanViewModel : ChecklistItemViewModel, IChecklistItemBooleanViewModel
    {
        private bool isToggled;

        public ChecklistItemBooleanViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
        }

        public bool IsToggled
        {
            get => isToggled;
            set => SetValue(ref isToggled, value);
        }

        public override Task LoadAsync()
        {
            // Read is given false as the value to use when nothing has been stored.
            IsToggled = Read(false);
            return Task.CompletedTask;
        }

        public override Task SaveAsync(bool force = false)
        {
            if (IsDirty || force)
            {
                // The key is the item's number as text, such as "3"; without a checklist or
                // storage nothing is written.
                ChecklistViewModel?.ChecklistStorage?.PutBool(Number.ToString(), IsToggled);
            }

            return Task.CompletedTask;
        }

        public override Task ClearAsync()
        {
            IsToggled = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// On and off are both answers, so a mandatory switch never blocks.
        /// </summary>
        protected override bool CheckInternal(bool rationale)
        {
            return true;
        }

        protected override bool IsPropertyStorable(string propertyName)
        {
            // Only a change of IsToggled counts as a storable edit.
            return propertyName == nameof(IsToggled);
        }
    }
}
