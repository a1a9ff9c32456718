/*
 * A Xamarin.Forms checklist item view that sets up its Entry from the bound view model's field
 * type and gives the view model a callback that focuses the entry. Just before the binding context
 * changes, the outgoing view model's callback is cleared. Just after, the new view model is
 * configured.
 */
using System;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.Behaviors;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChecklistItemStringView : StackLayout
	{
		public ChecklistItemStringView()
		{
			InitializeComponent();
		}

		protected override void OnPropertyChanging(string propertyName = null)
		{
			base.OnPropertyChanging(propertyName);

			if (propertyName == nameof(BindingContext))
			{
				if (BindingContext is IChecklistItemStringViewModel viewModel)
				{
					// Detach the outgoing view model so it can no longer focus this view's entry.
					viewModel.FocusOnEntry = null;
				}
			}
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(BindingContext))
			{
				// A context of another type becomes null, so the entry is left unchanged.
				UpdateEntryKeyboard(BindingContext as IChecklistItemStringViewModel);
			}
		}

		private void UpdateEntryKeyboard(IChecklistItemStringViewModel viewModel)
		{
			if (viewModel == null)
			{
				return;
			}

			switch (viewModel.FieldType)
			{
				case ChecklistFieldType.String:
				case ChecklistFieldType.Image:
					this.Entry.Keyboard = Keyboard.Default;
					break;

				case ChecklistFieldType.Integer:
				case ChecklistFieldType.Decimal:
				{
					// Numeric fields get a narrow, right-aligned entry with a numeric keyboard and
					// at most 9 characters.
					this.Entry.WidthRequest = 100;
					this.Entry.HorizontalTextAlignment = TextAlignment.End;
					this.Entry.Keyboard = Keyboard.Numeric;
					this.Entry.MaxLength = 9;

					if (viewModel.FieldType == ChecklistFieldType.Integer)
					{
						this.Entry.Behaviors.Add(new GenericEntryIntegerValueBehavior());
					}
					else
					{
						this.Entry.Behaviors.Add(new GenericEntryDecimalValueBehavior());
					}

					break;
				}
			}

			// These run for every field type, including any the switch does not match.
			this.Entry.ReturnType = ReturnType.Next;
			viewModel.FocusOnEntry = SetFocusOnEntry;
		}

		private void SetFocusOnEntry()
		{
			this.Entry.Focus();
		}
	}
}
