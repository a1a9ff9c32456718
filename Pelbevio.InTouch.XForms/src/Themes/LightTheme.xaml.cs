#pragma warning disable RECS0143 // Disables warnings reported by ReSharper 2.0 that come from generated code triggered by Xamarin.Forms.
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.Resources' hides inherited member '{dtoBase}.Resources'. Use the new keyword if hiding was intended." when a control has a BindableProperty called Resources. Xamarin.Forms generated code will still hide as previously.
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Themes
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LightTheme : ResourceDictionary
    {
		/// <summary>
		/// Internal, so only code in this assembly can create the dictionary.
		/// </summary>
		internal LightTheme ()
		{
			// Loads the compiled XAML entries into this dictionary; without this call it stays
			// empty.
			InitializeComponent ();
		}
	}
}
#pragma warning restore 1591
#pragma warning restore RECS0143 // Disables warnings reported by ReSharper 2.0 that come from generated code triggered by Xamarin.Forms.
#pragma warning restore 108 // Enables "CS0108 '{derivedDto}.Resources' hides inherited member '{dtoBase}.Resources'. Use the new keyword if hiding was intended." when a control has a BindableProperty called Resources. Xamarin.Forms generated code will still hide as previously.
