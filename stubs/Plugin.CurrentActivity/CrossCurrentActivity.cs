// Stand-in for Plugin.CurrentActivity: Init registers for the application's activity lifecycle, and the
// activity last created, started or resumed is the current one until it is destroyed.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }

        void Init(Application application);

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        private static readonly Lazy<ICurrentActivity> Implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

        public static ICurrentActivity Current => Implementation.Value;
    }

    internal sealed class CurrentActivityImplementation : Java.Lang.Object, ICurrentActivity, Application.IActivityLifecycleCallbacks
    {
        private Application application;

        public Activity Activity { get; set; }

        public Context AppContext => application ?? Application.Context;

        public void Init(Application application)
        {
            if (this.application == application)
                return;
            this.application?.UnregisterActivityLifecycleCallbacks(this);
            this.application = application;
            application.RegisterActivityLifecycleCallbacks(this);
        }

        public void Init(Activity activity, Bundle bundle)
        {
            Init((Application)activity.ApplicationContext);
            Activity = activity;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityStarted(Activity activity) => Activity = activity;
        public void OnActivityResumed(Activity activity) => Activity = activity;
        public void OnActivityPaused(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityDestroyed(Activity activity)
        {
            if (Activity == activity)
                Activity = null;
        }
    }
}
