/*
 * Configures the Autofac container for the shared app layer and adapts a crash-log source into App
 * Center crash attachments. Load registers a few singletons, pulls in three library modules, and
 * registers PlatformCrashManagerListener as itself so it can be resolved together with its
 * ICrashManagerListener dependency.
 */
using Autofac;
using Microsoft.AppCenter.Crashes;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.DataStorage;
using Pelbevio.InTouch.XForms.Dependencies;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;
using System.Collections.Generic;

namespace Pelbevio.InTouch.XForms.IoC
{
    // MUST BE PUBLIC
    public sealed class MainCommonModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<ConnectionStateObserver>().As<IStartableTask>().SingleInstance();
            builder.RegisterType<MessageBus>().As<IMessageBus>().SingleInstance();

            builder.RegisterModule<InTouchDataAccessModule>();
            builder.RegisterModule<MobileCommonModule>();
            builder.RegisterModule<InTouchDataStorageModule>();

            builder.RegisterType<PlatformCrashManagerListener>().AsSelf().SingleInstance();
            builder.RegisterType<ScreenAlwaysOn>().As<IAppStateAwareTask>().SingleInstance();
            // Unlike the registrations above, a new LocalStringProvider is made per lifetime scope
            // rather than shared container-wide.
            builder.RegisterType<LocalStringProvider>().As<ILocalStringProvider>().InstancePerLifetimeScope();
        }
    }

    internal class PlatformCrashManagerListener
    {
        private readonly ICrashManagerListener listenerDelegate;

        public PlatformCrashManagerListener(ICrashManagerListener listenerDelegate)
        {
            this.listenerDelegate = listenerDelegate;
        }

        /// <summary>
        /// Lazy iterator: nothing, including the delegate calls, runs until the caller enumerates
        /// the result, and with no delegate it yields nothing.
        /// </summary>
        public IEnumerable<ErrorAttachmentLog> GetErrorAttachments(ErrorReport report)
        {
            if (listenerDelegate == null)
            {
                yield break;
            }
            
            // The description attachment comes first, with a fixed fallback text when the
            // delegate's Description is null.
            yield return ErrorAttachmentLog.AttachmentWithText(listenerDelegate.Description ?? "No description found", "Description");

            foreach (var (fileName, fileBytes, contentType) in listenerDelegate.GetCrashLogFiles(report.AppStartTime, report.AppErrorTime, 6291456))
            {
                // Entries missing bytes, name or content type are skipped one by one rather than
                // ending the sequence.
                if (fileBytes == null || fileName == null || contentType == null)
                {
                    continue;
                }

                yield return ErrorAttachmentLog.AttachmentWithBinary(fileBytes, fileName, contentType);
            }
        }
    }
}
