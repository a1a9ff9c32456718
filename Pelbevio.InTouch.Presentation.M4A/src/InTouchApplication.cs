/*
 * An Android application class that, on creation, sets process-wide HTTPS certificate checking,
 * logging and file-system bindings, obtains a log provider from a crash handler and listens for
 * battery broadcasts. It exposes the ILogProvider members by forwarding each one to that provider,
 * so they only work after OnCreate has run.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;

using Android.Util;
using PCLStorage;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Core.CrashHandler;
using Pelbevio.Mobile.Core.Logger;
using Pelbevio.InTouch.Presentation.M4A.Receivers;
using Android.Content;

namespace Pelbevio.InTouch.Presentation.M4A
{
    using global::Android.Runtime;

    [global::Android.App.Application]
    public class InTouchApplication : global::Android.App.Application, ILogProvider
    {
        /// <summary>
        /// Assigned only in OnCreate; every ILogProvider member dereferences it, so a call made
        /// earlier throws NullReferenceException.
        /// </summary>
        private ILogProvider logProvider;

        protected InTouchApplication()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance; the handle and its
        /// ownership go straight to the base class.
        /// </summary>
        protected InTouchApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Handlers are attached to the provider's event, not stored here, so subscribers receive
        /// the provider's own raise.
        /// </summary>
        public event EventHandler<NewFileEventArgs> NewFileAvailable
        {
            add { logProvider.NewFileAvailable += value; }

            remove { logProvider.NewFileAvailable -= value; }
        }

        public string UserId
        {
            get { return logProvider.UserId; }

            set { logProvider.UserId = value; }
        }

        public string Contact
        {
            get { return logProvider.Contact; }

            set { logProvider.Contact = value; }
        }

        public string Descritpiton
        {
            get { return logProvider.Descritpiton; }

            set { logProvider.Descritpiton = value; }
        }

        public IEnumerable<string> GetLogList(int days)
        {
            return logProvider.GetLogList(days);
        }

        public void Halt()
        {
            logProvider.Halt();
        }

        public override void OnCreate()
        {
            Log.Debug(nameof(InTouchApplication), "InTouchApplication create start.");

            base.OnCreate();

            // Applies to every ServicePointManager connection in the process: a certificate is
            // accepted only when SslPolicyErrors is None, so any chain or name error rejects it.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;

            // bind M4A specific implementations
            LogManager.SetLoggerFactory(new AndroidLoggerFactory());
            FileSystem.SetFileSystem(new PCLStorage.DesktopFileSystem());

            // Set after the logger factory and file system are bound, so the crash handler is
            // created with those bindings already in place.
            logProvider = new MobileCrashHandler().LogProvider;

            // Battery-changed broadcasts reach BatteryReceiver for as long as the application is
            // registered.
            RegisterReceiver(new BatteryReceiver(), new IntentFilter(Intent.ActionBatteryChanged));

            Log.Debug(nameof(InTouchApplication), "InTouchApplication create complete.");
        }

        public override void OnTerminate()
        {
            Log.Debug(nameof(InTouchApplication), "InTouchApplication terminating.");

            base.OnTerminate();
        }

        public override void OnLowMemory()
        {
            Log.Warn(nameof(InTouchApplication), "InTouchApplication OnLowMemory.");

            base.OnLowMemory();
        }

        public override void OnTrimMemory(global::Android.Content.TrimMemory level)
        {
            Log.Warn(nameof(InTouchApplication), "InTouchApplication OnTrimMemory level = " + level);

            base.OnTrimMemory(level);
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Runs after the base handling, so the preference manager is notified once the
            // framework has applied the new configuration.
            PreferenceManager.Instance.OnConfigurationChanged();
        }
    }
}
