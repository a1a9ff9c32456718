/*
 * Registers the Android view-layer services in Autofac after bringing in the shared XForm common
 * module. Each is scoped per lifetime scope, so every scope gets its own instance shared within
 * that scope.
 */
using Pelbevio.InTouch.XForms.IoC;

namespace Pelbevio.InTouch.XForms.Droid.IoC
{
	using System.Diagnostics.CodeAnalysis;

	using Autofac;

	using Pelbevio.InTouch.XForms.Contracts.Interfaces;
	using Pelbevio.InTouch.XForms.Droid.Dependencies;
	using Pelbevio.InTouch.XForms.Droid.Themes;

	/// <summary>
	/// Android special xform registrations.
	/// </summary>
	[SuppressMessage("Roslynator", "RCS1046:Asynchronous method name should end with 'Async'.", Justification = "Autofac.")]
	[SuppressMessage("Roslynator", "RCS1213:Remove unused member declaration.", Justification = "Autofac.")]
	internal sealed class AndroidXFormModule : Module
	{
		/// <inheritdoc />
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);

			// Module XForm Common
			builder.RegisterModule<XFormCommonModule>();
			// These follow XFormCommonModule, so they override any registrations it makes for the
			// same services.
			builder.RegisterType<KeyboardManager>().As<IKeyboardManager>().InstancePerLifetimeScope();
			builder.RegisterType<ThemeUtils>().As<IPlatformThemeUtils>().InstancePerLifetimeScope();
			builder.RegisterType<GenericAndroidNavigationApplication>().As<INavigationApplication>().InstancePerLifetimeScope();
			builder.RegisterType<GoogleAndroidNavigationApplication>().As<INavigationApplication>().InstancePerLifetimeScope();
			// Three types share INavigationApplication. A single resolve returns the last one
			// registered (Sygic), while a collection resolve returns all three in this order.
			builder.RegisterType<SygicNavigationApplication>().As<INavigationApplication>().InstancePerLifetimeScope();
		}
	}
}
