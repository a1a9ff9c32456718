using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Autofac;
using InTouch.Tests.Data;
using Newtonsoft.Json.Linq;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.DataStorage;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;
using Xamarin.Forms;

namespace InTouch.Tests.ViewModels
{
    /// <summary>
    /// The view models as the app's container builds them: the data layer (006/008) on the test
    /// platform, ViewModelModule, and answering doubles for the services of the app project and the
    /// Android head (navigation confirms every question). Xamarin.Forms runs on the host's main loop.
    /// </summary>
    internal sealed class ViewModelApp : Autofac.Module, IDisposable
    {
        private readonly TestPlatform platform = new TestPlatform();

        private ViewModelApp()
        {
        }

        /// <summary>The names of the navigation service's methods called, in order.</summary>
        public List<string> NavigationCalls { get; } = new List<string>();

        /// <summary>The factory of the UI scope; disposing the scope clears the view models it keeps.</summary>
        public IViewModelFactory Factory { get; private set; }

        public T Resolve<T>() => SoloDependencyProvider.Scope.Resolve<T>();

        /// <summary>Starts the app with the vehicle session of T1/D100 from the seed, changed by edit (its company).</summary>
        public static async Task<ViewModelApp> StartAsync(Action<JObject> edit)
        {
            AndroidHost.Start(typeof(ViewModelApp).Assembly);
            AndroidHost.Invoke(() =>
            {
                Forms.Init(Android.App.Application.Context, null);
                // Stands for the app's App, whose resources the view models look up.
                Xamarin.Forms.Application.Current = new Xamarin.Forms.Application();
            });
            var app = new ViewModelApp();
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            edit((JObject)seed["Companies"][0]);
            var seedPath = Path.Combine(app.platform.Folder, "seed.json");
            File.WriteAllText(seedPath, seed.ToString());

            SoloDependencyProvider.Init(new InTouchDataAccessModule(), new MobileCommonModule(), new InTouchDataStorageModule(), app.platform, new ViewModelModule(), app);
            await SoloDependencyProvider.Start();
            await SoloDependencyProvider.MainScope.Resolve<IDatabase>().UpdateSessionAsync(TestPlatform.SeedSession(seedPath));
            SoloDependencyProvider.BeginUiScope();
            app.Factory = app.Resolve<IViewModelFactory>();
            return app;
        }

        /// <summary>Runs a command as a tap does and waits until it may run again (it has finished).</summary>
        public static async Task TapAsync(System.Windows.Input.ICommand command)
        {
            command.Execute(null);
            await WaitForAsync(() => command.CanExecute(null));
        }

        public static async Task WaitForAsync(Func<bool> condition)
        {
            for (var i = 0; !condition(); i++)
            {
                if (i > 500)
                {
                    throw new TimeoutException();
                }

                await Task.Delay(20);
            }
        }

        public void Dispose()
        {
            platform.Dispose();
            AndroidHost.Stop();
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterInstance(Answering.Create<INavigationService>(NavigationCalls));
            foreach (var service in new[] { typeof(IDocumentInteraction), typeof(IAttachmentsFactory), typeof(IAudioRecorder), typeof(IMessageBus), typeof(IThemeUtils), typeof(IKeyboardManager), typeof(IThumbnailService) })
            {
                builder.RegisterInstance(Answering.Create(service, new List<string>())).As(service);
            }
        }

        /// <summary>Records each call and answers with a finished task: yes to a question, else the default.</summary>
        public class Answering : DispatchProxy
        {
            private List<string> calls;

            public static T Create<T>(List<string> calls) => (T)Create(typeof(T), calls);

            public static object Create(Type service, List<string> calls)
            {
                var proxy = Create(service, typeof(Answering));
                ((Answering)proxy).calls = calls;
                return proxy;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                lock (calls)
                {
                    calls.Add(method.Name);
                }

                var type = method.ReturnType;
                if (type == typeof(Task))
                {
                    return Task.CompletedTask;
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var result = type.GenericTypeArguments[0];
                    object value = result == typeof(bool) ? true : result.IsValueType ? Activator.CreateInstance(result) : null;
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { value });
                }

                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
