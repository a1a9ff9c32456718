/*
 * Autofac module that registers the shared Xamarin.Forms services and the App, then adds the
 * view-model registrations.
 */
using Autofac;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Dependencies;
using Pelbevio.InTouch.XForms.Models;
using Pelbevio.InTouch.XForms.Navigation;
using Pelbevio.InTouch.XForms.Themes;
using Pelbevio.InTouch.XForms.ViewModels;

namespace Pelbevio.InTouch.XForms.IoC
{
   public sealed class XFormCommonModule : Module
   {
      protected override void Load(ContainerBuilder builder)
      {
         base.Load(builder);

         // Registered as itself, one per lifetime scope; resolving it attaches its handler to the
         // driving status event.
         builder.RegisterType<DrivingStateInteraction>().As<DrivingStateInteraction>().InstancePerLifetimeScope();

         builder.RegisterType<AttachmentsFactory>().As<IAttachmentsFactory>().InstancePerLifetimeScope();

         builder.RegisterType<App>().AsSelf().InstancePerLifetimeScope();
         // No lifetime is given here, so Autofac's default applies and each resolution creates a
         // new instance.
         builder.RegisterType<ThemeUtils>().As<IThemeUtils>();
         builder.RegisterType<NavigationService>().As<INavigationService>().InstancePerLifetimeScope();
         builder.RegisterType<ThumbnailService>().As<IThumbnailService>().InstancePerLifetimeScope();

         // The nested module's registrations are added to the same builder.
         builder.RegisterModule<ViewModelModule>();
      }
   }
}
