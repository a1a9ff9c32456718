/*
 * Grid whose layout comes entirely from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Tour
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourDetailsFallbackView : Grid
    {
        public TourDetailsFallbackView()
        {
            // Builds the children declared in the XAML into this grid.
            InitializeComponent();
        }
    }
}
