using System.Linq;
using Autofac;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels.ViewModels;

namespace Pelbevio.InTouch.XForms.ViewModels
{
    /// <summary>
    /// Registers every view model under its own interface (XyzViewModel as IXyzViewModel), a new
    /// one on each resolve, disposed by whoever holds it (the factory, a list, its parent) rather
    /// than kept until the scope ends; the context and the factory are shared within a UI scope.
    /// </summary>
    public sealed class ViewModelModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterAssemblyTypes(ThisAssembly)
                .Where(type => type.Namespace == typeof(ViewModelBase).Namespace && type.Name.EndsWith("ViewModel") && !type.IsAbstract)
                .As(type => type.GetInterfaces().Where(i => i.Name == "I" + type.Name))
                .ExternallyOwned();

            builder.RegisterType<ViewModelContext>().As<IViewModelContext>().InstancePerLifetimeScope();
            builder.RegisterType<ViewModelFactory>().As<IViewModelFactory>().InstancePerLifetimeScope();
        }
    }
}
