/*
 * Resource dictionary of dark-theme entries, defined in XAML that is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Themes
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class DarkTheme : Xamarin.Forms.ResourceDictionary
    {
        internal DarkTheme ()
        {
            // Adds the XAML-defined resources; without this call the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
