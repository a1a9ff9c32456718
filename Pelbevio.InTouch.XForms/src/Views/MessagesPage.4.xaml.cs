using System;
using Pelbevio.InTouch.XForms.ViewModels.MessagesPageViewModel;
using Pelbevio.InTouch.XForms.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    /// <summary>
    /// Represents the messages page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class MessagesPage : ContentPage, IDisposable
    {
    }
}
