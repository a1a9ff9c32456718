/*
 * Code-behind for a StackLayout whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ChecklistItemBooleanView : StackLayout
	{
		public ChecklistItemBooleanView()
		{
			// Creates the XAML-declared child views, which are unavailable until this call.
			InitializeComponent();
		}
	}
}
