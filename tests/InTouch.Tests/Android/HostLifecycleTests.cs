/*
 * Tests the Android host's start path with a launcher activity and a service: the activity records
 * each lifecycle step and service callback as text in a shared static list, and the service counts
 * how often it is created. The test launches the host, then sends a SEND intent, and checks the
 * recorded steps of both runs and that one service served both.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Xunit;

namespace InTouch.Tests.Droid
{
    [Activity(MainLauncher = true, NoHistory = true)]
    [IntentFilter(new[] { Intent.ActionSend }, DataMimeType = "text/plain", Categories = new[] { Intent.CategoryDefault })]
    public sealed class HostLauncherActivity : Activity, IServiceConnection
    {
        public static readonly List<string> Calls = new List<string>();

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            Calls.Add($"connected {service is Binder} {Looper.MainLooper.IsCurrentThread}");
            // Finishing here puts destroy right after connected, so each run ends before the next
            // intent starts the activity again.
            Finish();
        }

        public void OnServiceDisconnected(ComponentName name)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The extra is absent on the MAIN launch, so GetIntExtra gives its default of 0; the
            // SEND intent carries 7.
            Calls.Add($"create {Intent.Action} {Intent.GetIntExtra("intouch.companyid", 0)}");
            BindService(new Intent(this, typeof(HostService)), this, Bind.AboveClient);
            StartService(new Intent(this, typeof(HostService)));
        }

        protected override void OnResume() => Calls.Add("resume");

        protected override void OnDestroy() => Calls.Add("destroy");
    }

    [Service]
    public sealed class HostService : Service
    {
        public static int Created;

        public override void OnCreate() => Created++;

        public override IBinder OnBind(Intent intent) => new Binder();
    }

    public class HostLifecycleTests
    {
        // The start's path: the launcher activity starts and binds the service, the connection comes back on the
        // main thread, and a SEND intent with extras (remote login) reaches the activity by its filter.
        [Fact]
        public void LauncherActivityStartsAndBindsServiceOnMainThread()
        {
            // The list and the counter are static, so they are reset before the host starts.
            HostLauncherActivity.Calls.Clear();
            HostService.Created = 0;
            AndroidHost.Start(typeof(HostLauncherActivity).Assembly);
            try
            {
                AndroidHost.Launch();
                Assert.True(AndroidHost.WaitIdle(TimeSpan.FromSeconds(10)));
                Application.Context.StartActivity(new Intent(Intent.ActionSend).SetType("text/plain").PutExtra("intouch.companyid", 7).AddFlags(ActivityFlags.NewTask));
                Assert.True(AndroidHost.WaitIdle(TimeSpan.FromSeconds(10)));

                Assert.Equal(
                    new[] { "create android.intent.action.MAIN 0", "resume", "connected True True", "destroy", "create android.intent.action.SEND 7", "resume", "connected True True", "destroy" },
                    HostLauncherActivity.Calls);
                // The second run's bind and start find the service still running, so the test
                // expects one creation and one hosted service.
                Assert.Equal(1, HostService.Created);
                Assert.Single(AndroidHost.Services);
            }
            finally
            {
                AndroidHost.Stop();
            }
        }
    }
}
