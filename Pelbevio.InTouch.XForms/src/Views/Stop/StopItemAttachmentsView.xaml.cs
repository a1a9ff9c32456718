/*
 * Defines a stack layout whose child views come from its compiled XAML markup.
 */
namespace Pelbevio.InTouch.XForms.Views.Stop;

[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class StopItemAttachmentsView : Xamarin.Forms.StackLayout
{
	public StopItemAttachmentsView()
	{
		// Builds the XAML-declared children.
		InitializeComponent();
	}
}
