/*
 * Code-behind for a XAML-compiled StackLayout view whose content comes entirely from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChecklistItemDateTimeView : StackLayout
	{
		public ChecklistItemDateTimeView()
		{
			// Builds the markup's child elements; without this call the view stays empty.
			InitializeComponent ();
		}
	}
}
