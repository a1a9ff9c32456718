using System;
using System.IO;
using Android.App;
using Pelbevio.InTouch.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Pelbevio.InTouch.Presentation.M4A.Fragments;
using Xunit;

namespace M4A.Tests.App
{
    /// <summary>
    /// The M4A app's start as Android does it: the launcher (ProgressActivity) binds and starts InTouchService, whose
    /// logon process tells the progress presenter that nobody is logged in, so the logon activity follows.
    /// </summary>
    public sealed class AppStartTests : IDisposable
    {
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "m4a-start-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            AndroidHost.Stop();
            Directory.Delete(this.dataDir, true);
        }

        [Fact]
        public void Launch_without_a_logon_reaches_the_logon_activity()
        {
            AndroidHost.DataDirectory = this.dataDir;
            var resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            AndroidHost.LoadResources(typeof(Resource), Path.Combine(resources, "values"));
            AndroidHost.LoadLayouts(typeof(Resource), Path.Combine(resources, "layout"));
            AndroidHost.Start(typeof(ProgressActivity).Assembly);
            AndroidHost.Launch();

            var end = DateTime.UtcNow.AddSeconds(20);
            while (!(AndroidHost.ResumedActivity is LogOnFragmentActivity) && DateTime.UtcNow < end && AndroidHost.IsRunning)
                System.Threading.Thread.Sleep(50);
            AndroidHost.WaitIdle(TimeSpan.FromSeconds(10));

            Assert.Null(AndroidHost.Crash);
            var logOn = Assert.IsType<LogOnFragmentActivity>(Assert.Single(AndroidHost.Activities));
            Assert.IsType<CompanyLogOnFragment>(AndroidHost.Invoke(() => logOn.FragmentManager.FindFragmentById(Resource.Id.LogOnFragmentFrame)));
        }
    }
}
