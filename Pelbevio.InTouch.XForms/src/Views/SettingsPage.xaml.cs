namespace Pelbevio.InTouch.XForms.Views
{
    using Pelbevio.InTouch.XForms.Views.Service;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Settings page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsPage"/> class.
        /// </summary>
        public SettingsPage()
        {
            this.InitializeComponent();

            // Runs after InitializeComponent so the XAML-built page exists before PageService
            // supplies the objects it needs.
            PageService.Inject(this);
        }
    }
}
