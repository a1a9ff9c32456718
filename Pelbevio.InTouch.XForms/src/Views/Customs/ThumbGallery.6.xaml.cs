using FFImageLoading.Forms;
using Plugin.Media;
using Pelbevio.InTouch.XForms.AppResources;
using Pelbevio.InTouch.XForms.Interfaces;
using Pelbevio.InTouch.XForms.Navigation;
using Pelbevio.InTouch.XForms.Resources;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.XForms.Utils.DependencyServices;
using Pelbevio.InTouch.XForms.Utils.Wrappers;
using Pelbevio.InTouch.XForms.ViewModelCreation;
using Pelbevio.InTouch.XForms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\Customs\\ThumbGallery.xaml")]
    public partial class ThumbGallery : Grid {
    }
}
