using Pelbevio.InTouch.XForms.AppResources;
using Pelbevio.InTouch.XForms.Configuration;
using Pelbevio.InTouch.XForms.Resources;
using Pelbevio.InTouch.XForms.ViewModels;
using Pelbevio.InTouch.XForms.ViewModels.Abstract;
using Pelbevio.InTouch.XForms.ViewModels.BaseViewModels.MyRequests.DraftDetail;
using Pelbevio.InTouch.XForms.ViewModels.Notifications;
using Pelbevio.InTouch.XForms.Views.Customs;
using Pelbevio.InTouch.XForms.Views.ViewHelpers.QRStatudPageHelpers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentScanningPage : ContentPage
    {
    }
}
