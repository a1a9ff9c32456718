/*
 * Builds the messages page from XAML compiled ahead of time.
 */
using Pelbevio.InTouch.XForms.Behaviors;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class MessagesPage : ContentPage, IDisposable
    {
        public MessagesPage()
        {
            // Loads the XAML and assigns its named element fields, so code that uses those
            // elements must run after this call.
            InitializeComponent();
        }
    }
}
