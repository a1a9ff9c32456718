/*
 * Builds the template that turns each stamp view model into a button showing its designation and
 * color; tapping it runs SetStampCommand from the binding context of Stamps, passing that stamp.
 */
using Autofac;

using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Views.Customs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
	public partial class ChecklistItemSketchView : StackLayout
	{
		#region Attributes
		#endregion

		#region Constructors


		#endregion

		#region Properties

		#endregion

		#region Methods

		/// <summary>
		/// Creates the template of a single stamp button.
		/// </summary>
		private DataTemplate CreateStampTemplate()
		{
			// The factory runs once per realized item, so every stamp gets its own button
			// instance.
			return new DataTemplate(() =>
			{
				var button = new Button();
				button.SetBinding(Button.TextProperty, new Binding(nameof(IChecklistItemStampViewModel.Designation), BindingMode.OneWay));
				button.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(IChecklistItemStampViewModel.Color), BindingMode.OneWay));
				// The button's own context is the stamp item, so the command is looked up through
				// Stamps' BindingContext instead.
				button.SetBinding(Button.CommandProperty, new Binding("BindingContext.SetStampCommand", source: this.Stamps));
				// Binding to "." hands the whole stamp view model to the command.
				button.SetBinding(Button.CommandParameterProperty, new Binding(".", BindingMode.OneWay));
				return button;
			});
		}

		#endregion

		#region initializing

		#endregion
	}
}
