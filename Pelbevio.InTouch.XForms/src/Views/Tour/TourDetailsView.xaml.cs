/*
 * Grid-based view whose children are defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Tour
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourDetailsView : Grid
    {
        public TourDetailsView()
        {
            // Builds the child elements declared in the XAML; without this the grid stays empty.
            InitializeComponent();
        }
    }
}
