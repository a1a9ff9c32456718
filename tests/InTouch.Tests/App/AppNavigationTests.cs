/*
 * Boots the app through the same chain of calls the Android head uses and checks which page it
 * settles on for each log-on state. A TestPlatform supplies the data folder and platform services,
 * and HeadDoubles supplies the head's services and fixes the log-on state. The App is resolved
 * from a UI scope. The app changes pages asynchronously, so the test polls the shown page after
 * each idle wait until it has the expected type or the rounds run out. The host is stopped in
 * finally even when an assertion fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Autofac;
using InTouch.Tests.Data;
using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Dependencies;
using Pelbevio.InTouch.XForms.IoC;
using Pelbevio.InTouch.XForms.Utils.Enums;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Views;
using Pelbevio.Mobile.Common;
using Xamarin.Forms;
using Xunit;
using XFormsApp = Pelbevio.InTouch.XForms.App;

namespace InTouch.Tests.App
{
    public class AppNavigationTests
    {
        // The start as MainActivity does it (container and its start, Forms.Init, the App of a UI scope, InitApp),
        // then the page the App shows for the log-on state, built from its XAML with its view model.
        [Theory]
        [InlineData(LoginState.ServerExceptionOccurred, typeof(CompanyLoginPage), typeof(ICompanyLoginViewModel))]
        [InlineData(LoginState.MercuryNameOrPasswordWasWrong, typeof(VehicleLoginPage), typeof(IVehicleLoginViewModel))]
        [InlineData(LoginState.LoggedIn, typeof(MainMenuPage), typeof(IMainMenuViewModel))]
        public async Task TheAppShowsThePageOfTheLoginState(LoginState state, Type page, Type viewModel)
        {
            // With using var, the platform is disposed at the end of the method, after the finally
            // block has stopped the host, so the container is reset and the folder deleted only
            // once the host is down.
            using var platform = new TestPlatform();
            // The state each case sets is the only input that differs between the three runs;
            // HeadDoubles hands it out as ILogOnProcess.LoginState.
            var head = new HeadDoubles { LoginState = state };
            AndroidHost.Start(typeof(AppNavigationTests).Assembly);
            try
            {
                // Forms.Init runs inside AndroidHost.Invoke, as do all later reads of the app, its
                // page and its binding context.
                AndroidHost.Invoke(() => Forms.Init(Android.App.Application.Context, null));
                // RegisterSingleton makes every DependencyService lookup of ILocalize return this
                // one en_GB instance.
                DependencyService.RegisterSingleton<ILocalize>(new Localize());
                // The platform and head modules come last; their Load methods register the two
                // test objects themselves as the platform services.
                SoloDependencyProvider.Init(new MainCommonModule(), new XFormCommonModule(), platform, head);
                await SoloDependencyProvider.Start();

                var app = AndroidHost.Invoke(() =>
                {
                    // The App comes from a new UI scope rather than the main scope, and InitApp
                    // runs before the App is returned.
                    var created = SoloDependencyProvider.BeginUiScope().Resolve<XFormsApp>();
                    created.InitApp();
                    return created;
                });

                // Starting at null makes the loop condition true on the first pass, because
                // null?.GetType() is null.
                Page shown = null;
                // At most 100 rounds of up to 10 seconds each bound the wait; the loop ends as
                // soon as the page's exact type matches, so a subtype would not stop it.
                for (int i = 0; i < 100 && shown?.GetType() != page; i++)
                {
                    // A timed-out idle wait fails here, and the message is the host's recorded
                    // crash or null when there is none.
                    Assert.True(AndroidHost.WaitIdle(TimeSpan.FromSeconds(10)), AndroidHost.Crash?.ToString());
                    // A NavigationPage is unwrapped to its current page, so a pushed page counts;
                    // any other main page is compared as it is.
                    shown = AndroidHost.Invoke(() => app.MainPage is NavigationPage navigation ? navigation.CurrentPage : app.MainPage);
                }

                // This is checked again because the loop can also end after 100 rounds without a
                // match.
                Assert.IsType(page, shown);
                // The view model only has to implement the expected interface, not be exactly that
                // type.
                Assert.IsAssignableFrom(viewModel, AndroidHost.Invoke(() => shown.BindingContext));
            }
            finally
            {
                AndroidHost.Stop();
            }
        }

        /// <summary>The Android head's locale, which names cultures with an underscore.</summary>
        private sealed class Localize : AbstractLocalize
        {
            /// <summary>
            /// Returns the same culture on every machine, whatever the process culture is.
            /// </summary>
            public override CultureInfo GetCurrentCultureInfo() => GetCurrentCultureInfoInternal("en_GB");

            /// <summary>
            /// Ignores the requested culture, so GetCurrentCultureInfo keeps returning en_GB after
            /// any change.
            /// </summary>
            public override void SetLocale(CultureInfo cultureInfo) { }
        }

        /// <summary>
        /// The services the Android head registers for the pages, and a log-on process in the state the test gives.
        /// </summary>
        private sealed class HeadDoubles : Module, ILogOnProcess, IKeyboardManager, IPlatformThemeUtils, IDocumentInteraction, IScreenLock, IDeviceOrientation, IAudioRecorder
        {
            /// <summary>
            /// Neither event is ever raised, so the log-on state and orientation stay as they were
            /// set for the whole test.
            /// </summary>
            public event EventHandler LoginStateChanged;
            public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

            public LoginState LoginState { get; set; }
            public LogOnResult LoginResult => LogOnResult.Success;
            public int Order => 0;
            public Orientation CurrentOrientation => Orientation.Portrait;
            /// <summary>
            /// Width, height and screen size describe a fixed 360 by 640 portrait screen.
            /// </summary>
            public double Width => 360;
            public double Height => 640;
            public double ScreenWidth => 360;
            public double ScreenHeight => 640;
            public string AudioFilePath => null;

            public Task StartAsync() => Task.CompletedTask;
            public void Halt() { }
            public Task LoginAsync(bool isThisRetry, bool forceLoginIn, CancellationToken token) => Task.CompletedTask;
            public Task LogOutAsync(LogOutType logOutType, CancellationToken token) => Task.CompletedTask;
            public Task CompanyVerificationAsync(CancellationToken token) => Task.CompletedTask;
            public Task RemoteLoginAsync(int company, int companyPin, string vehicleLogin, string driverLogin, int vehiclePin) => Task.CompletedTask;
            /// <summary>
            /// True for any change of state and false when the old and new states are equal.
            /// </summary>
            public bool NeedsNavigation(LoginState oldValue, LoginState newValue) => oldValue != newValue;
            public void HideKeyboard() { }
            public void ApplyTheme(Theme theme) { }
            public bool CanOpenDocument(string filePath) => false;
            public void OpenDocument(string filePath) { }
            public string GetMimeType(string filePath) => "application/octet-stream";
            public Task<Stream> GetPdfThumbnailAsync(string filePath, int maxWidth = 300) => Task.FromResult<Stream>(null);
            public void KeepScreenOn() { }
            public void AllowToFallAsleep() { }
            public void StartRecording() { }
            public void StopRecording() { }

            protected override void Load(ContainerBuilder builder)
            {
                // One object is registered under all seven interfaces; ExternallyOwned keeps the
                // container from taking over its lifetime.
                builder.RegisterInstance(this).As<ILogOnProcess, IKeyboardManager, IPlatformThemeUtils>()
                    .As<IDocumentInteraction, IScreenLock, IDeviceOrientation>().As<IAudioRecorder>().ExternallyOwned();
            }
        }
    }
}
