using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Stop
{
    /// <summary>
    /// UserControl for contact information which is placed in the stop item template.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StopItemContactView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StopItemContactView" /> class.
        /// </summary>
        public StopItemContactView()
        {
            // Builds the labels from XAML; compiled bindings assume the BindingContext is an
            // IStopDetailsViewModel.
            InitializeComponent();
        }
    }
}
