using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views {
    /// <summary>
    /// Startup page shown to the user while the application is being initialized.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage {
        /// <summary>
        /// Initializes the UI elements.
        /// </summary>
        public LoadingPage() {
            // Without this call the page shows nothing; it builds the XAML label, logo and
            // indicator.
            InitializeComponent();
        }
    }
}
