/*
 * Builds the tour page from its compiled XAML and binds it to a tour-details view model taken from
 * the app's Autofac container.
 */
using Autofac;
using Pelbevio.InTouch.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Contracts.Interfaces.ViewModels;
using Pelbevio.InTouch.XForms.Contracts.Services;
using Pelbevio.InTouch.XForms.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourPage : ContentPage
    {
        public TourPage()
        {
            InitializeComponent();
            // Reads ViewModel once, so the page keeps this single resolved instance as its binding
            // context.
            BindingContext = ViewModel;
        }

        /// <summary>
        /// Each read resolves from the container again; the type's registration decides whether
        /// that gives a new instance.
        /// </summary>
        private ITourDetailsViewModel ViewModel => MainApplication.Container.Resolve<ITourDetailsViewModel>();
    }
}
