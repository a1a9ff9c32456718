/*
 * Builds the settings page, resolving its settings view model from a new Autofac lifetime scope
 * and making it the page's binding context.
 */
using Autofac;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            ILifetimeScope dependencyScope = ComponentRegistrator.Container.BeginLifetimeScope();
            BindingContext = dependencyScope.Resolve<ISettingsViewModel>();

            // The view model is assigned first, so XAML bindings resolve against it as they are
            // created.
            InitializeComponent();
        }
    }
}
