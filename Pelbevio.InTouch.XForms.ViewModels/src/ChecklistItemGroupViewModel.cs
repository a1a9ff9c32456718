/*
 * Represents a checklist group entry with no value of its own: loading, saving and clearing do
 * nothing, validation always passes, no property is storable, and it reports itself as not
 * boundable.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
	public class ChecklistItemGroupViewModel : ChecklistItemViewModel, IChecklistItemGroupViewModel
	{
		public ChecklistItemGroupViewModel(IViewModelContext viewModelContext)
			: base(viewModelContext)
		{
		}

		public override bool IsBoundable => false;

		public override Task LoadAsync()
		{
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
			return false;
		}
	}
}
