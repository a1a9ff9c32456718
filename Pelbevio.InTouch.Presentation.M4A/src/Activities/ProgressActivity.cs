/*
 * Acts as the launcher splash screen: it shows a progress layout and, shortly after first
 * resuming, creates the service binder and the M4AProgressPresenter. Navigation goes out through
 * StartInteraction, which maps an interaction type to its activity type, or through
 * ShowMainInteraction; most other IM4AInteraction members here do nothing or return null.
 * OnDestroy disposes the presenter and binder together.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.Mobile.Forms.M4A;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// Implements the progress or splash activity for android..
    /// </summary>
    [Activity(Label = "@string/Progress_Title", MainLauncher = true)]
    [ServiceBind(typeof(InTouchService))]
    public class ProgressActivity : Activity, IM4AInteraction
    {
        private IM4APresenter presenter;
        private M4AActivityServiceBinder activityBinder;
        
        public event EventHandler<ActivityResultEventArgs> ActivityResult;

        public void StartInteraction(Type newInteraction, object interactionParam, int requestCode = -1)
        {
            StartActivity(InTouchInteractionMap.Instance.GetActivityType(newInteraction));
        }

        public void ShowMainInteraction(bool logedin)
        {
            var intent = new Android.Content.Intent(this, PreferenceManager.Instance.GetMainActivity(logedin));
            // ClearTask together with NewTask starts the main activity as the root of a fresh
            // task, which removes this splash screen from the back stack.
            intent.AddFlags(Android.Content.ActivityFlags.ClearTask | Android.Content.ActivityFlags.NewTask);
            StartActivity(intent);
        }

        public void RunOnInteractionThread(Action action)
        {
            RunOnUiThread(action);
        }

        public T GetSubInteraction<T>() where T : class
        {
            return null;
        }

        public void ShowSubInteraction(object subInteraction)
        {
        }

        public object GetParameterBundle()
        {
            return null;
        }

        public void SetResult(object bundle, bool result)
        {
        }

        public void FinishInteraction()
        {
            Finish();
        }

        public void ApplicationQuit()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Android requires window features to be requested before content is added, so this
            // call comes before base.OnCreate and SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);

            SetContentView(Common.Resource.Layout.Progress);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();

            // Creation is deferred by 500 ms on the main looper; the inner null check means that
            // if several resumes queue callbacks within that window, only the first one builds a
            // presenter.
            if (presenter == null)
            {
                new Android.OS.Handler(MainLooper).PostDelayed(() =>
                {
                    if (presenter == null)
                    {
                        activityBinder = new M4AActivityServiceBinder(this);
                        presenter = new M4AProgressPresenter(this, activityBinder);
                    }
                }, 500);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The binder and presenter are always assigned together, so one null check covers
            // both; the presenter is disposed before the binder it was given.
            if (presenter != null)
            {
                presenter.Dispose();
                presenter = null;
                activityBinder.Dispose();
                activityBinder = null;
            }
        }
    }
}
