/*
 * Registers the Android implementations of platform services in Autofac, as single instances,
 * around the shared main and Android common modules. Each of four barcode scanner types is checked
 * for availability, and only those that report available get an IBarcodeScanner registration. The
 * container can therefore end up with no scanner, one, or several.
 */
using System;

using Pelbevio.InTouch.XForms.IoC;

namespace Pelbevio.InTouch.XForms.Droid.IoC
{
	using System.Diagnostics.CodeAnalysis;

	using Autofac;

	using Pelbevio.InTouch.Contracts.Presentation;
	using Pelbevio.InTouch.XForms.Contracts.Interfaces;
	using Pelbevio.InTouch.XForms.Droid.Dependencies;
	using Pelbevio.InTouch.XForms.Droid.Dependencies.BarcodeScanner;
	using Pelbevio.InTouch.XForms.Droid.Gps;
	using Pelbevio.InTouch.XForms.Droid.Platform;
	using Pelbevio.InTouch.XForms.Utils.Interfaces;
	using Pelbevio.Mobile.Common.Android;
	using Pelbevio.Mobile.Contracts;

	/// <summary>
	/// Android special main module registrations.
	/// </summary>
	[SuppressMessage("Roslynator", "RCS1046:Asynchronous method name should end with 'Async'.", Justification = "Autofac.")]
	[SuppressMessage("Roslynator", "RCS1213:Remove unused member declaration.", Justification = "Autofac.")]
	[SuppressMessage("Specification", "CA1305:Specify IFormatProvider", Justification = "Not important")]
	internal sealed class AndroidMainModule : Module
	{
		/// <inheritdoc />
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);
			builder.RegisterType<PositionListener>().As<IPositionListener>().SingleInstance();

			// Main Common Module
			builder.RegisterModule<MainCommonModule>();

			// Android Common Module
			builder.RegisterModule<AndroidCommonModule>();

			// These come after both common modules, so they become Autofac's default for their
			// services even if a common module also registers them.
			builder.RegisterType<LocalNotificationImplementation>().As<INotificationManager>().SingleInstance();
			builder.RegisterType<PushNotificationManager>().As<IPushNotificationManager>().SingleInstance();
			builder.RegisterType<AutoStartSettingHandler>().As<IStartableTask>().SingleInstance();
			builder.RegisterType<DeviceOrientation>().As<IDeviceOrientation>().SingleInstance();
			builder.RegisterType<DocumentInteraction>().As<IDocumentInteraction>().SingleInstance();
			builder.RegisterType<AudioRecorder>().As<IAudioRecorder>().SingleInstance();
			builder.RegisterType<ScreenLock>().As<IScreenLock>().SingleInstance();

			// Each check has its own try. An exception from one vendor's availability check is
			// swallowed, that scanner stays unregistered, and the remaining checks still run.
			try
			{
				if (ZebraScanner.IsScannerAvailable)
				{
					// Create runs inside the lambda only when IBarcodeScanner is first resolved,
					// so an exception from it is not caught here.
					builder.Register(c => ZebraScanner.Create()).As<IBarcodeScanner>().SingleInstance();
				}
			}
			catch
			{
			}

			try
			{
				if (PM80Scanner.IsScannerAvailable)
				{
					builder.Register(c => PM80Scanner.Create()).As<IBarcodeScanner>().SingleInstance();
				}
			}
			catch
			{
			}

			try
			{
				if (HoneywellScanner.IsScannerAvailable)
				{
					builder.Register(c => HoneywellScanner.Create()).As<IBarcodeScanner>().SingleInstance();
				}
			}
			catch
			{
			}

			try
			{
				if (M3Scanner.IsScannerAvailable)
				{
					// M3 is registered last. If several scanners are available, a single
					// IBarcodeScanner resolve returns the last available one in the order Zebra,
					// PM80, Honeywell, M3.
					builder.Register(c => M3Scanner.Create()).As<IBarcodeScanner>().SingleInstance();
				}
			}
			catch
			{
			}
		}
	}
}
