/*
 * Code-behind for a content view whose XAML is compiled at build time; it only loads that markup.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourListItemView : ContentView
    {
        public TourListItemView()
        {
            // Builds the elements declared in the paired XAML, so code using named elements must
            // run after this.
            InitializeComponent();
        }
    }
}
