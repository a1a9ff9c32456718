/*
 * Shows a hint text for a checklist item. LoadAsync fills Value from the base class's Read,
 * passing the current Value; saving and clearing do nothing and validation always passes.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
	public class ChecklistItemHintTextViewModel : ChecklistItemViewModel, IChecklistItemHintTextViewModel
	{
		private string value = string.Empty;

		public ChecklistItemHintTextViewModel(IViewModelContext viewModelContext)
		: base(viewModelContext)
		{
		}

		public string Value
		{
			get
			{
				return value;
			}
			// Only LoadAsync sets Value, so the hint cannot be changed through binding.
			private set
			{
				SetValue(ref this.value, value, nameof(Value));
			}
		}

		public override Task LoadAsync()
		{
			Value = Read(Value);

			return Task.CompletedTask;
		}

		public override Task SaveAsync(bool force = false)
		{
			return Task.CompletedTask;
		}

		public override Task ClearAsync()
		{
			return Task.CompletedTask;
		}

		protected override bool CheckInternal(bool rationale)
		{
			return true;
		}

		protected override bool IsPropertyStorable(string propertyName)
		{
			// Value is the only property treated as storable, though SaveAsync writes nothing.
			return propertyName == nameof(Value);
		}
	}
}
