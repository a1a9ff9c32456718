/*
 * Gives a fragment the same interaction surface as its hosting presenter activity and creates a
 * presenter for it. When the activity has been created, the fragment reads its own
 * PresenterAttribute, builds the named presenter type through a constructor taking the interaction
 * and a service provider, and disposes that presenter in OnDestroy. Every other interaction call
 * except GetSubInteraction is passed straight to the hosting M4APresenterActivity.
 */
using System;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pelbevio.Mobile.Contracts.M4A;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.Mobile.Forms.M4A
{
    public class M4APresenterFragment : DetachableFragmentBase, IM4AInteraction
    {
        public event EventHandler<ActivityResultEventArgs> ActivityResult;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The fragment must be hosted by an M4APresenterActivity. Otherwise parentInteraction
            // stays null, no presenter is built, and the forwarding methods below have nothing to
            // call.
            this.parentInteraction = this.Activity as M4APresenterActivity;
            if (this.parentInteraction == null)
            {
                return;
            }

            var controlAttribute = this.GetType().GetCustomAttributes(typeof(PresenterAttribute), false);
            if (controlAttribute.GetLength(0) > 0)
            {
                // A presenter built by an earlier call is kept rather than replaced.
                if (this.presenter != null)
                {
                    return;
                }

                // Only a public constructor taking exactly (IM4AInteraction, IM4AServiceProvider)
                // matches. If none exists, or the built object is not an IM4APresenter, presenter
                // stays null and no error is raised.
                var ctor = ((PresenterAttribute)controlAttribute[0]).Type.GetConstructor(new[] { typeof(IM4AInteraction), typeof(IM4AServiceProvider) });
                if (ctor != null)
                {
                    this.presenter = ctor.Invoke(new object[] { this, this.parentInteraction.GetServiceProvider() }) as IM4APresenter;
                }
            }
        }

        public override void OnDestroy()
        {
            // The presenter is disposed before the base teardown, and the field is cleared so a
            // later OnActivityCreated builds a new one.
            if (this.presenter != null)
            {
                this.presenter.Dispose();
                this.presenter = null;
            }

            base.OnDestroy();
        }

        public void StartInteraction(Type type, object parameter, int requestCode = -1)
        {
            this.parentInteraction.StartInteraction(type, parameter, requestCode);
        }

        public void ShowMainInteraction(bool logedin)
        {
            this.parentInteraction.ShowMainInteraction(logedin);
        }

        public void RunOnInteractionThread(Action action)
        {
            this.parentInteraction.RunOnInteractionThread(action);
        }

        /// <summary>
        /// Returns this fragment when it implements T itself, so a fragment can serve as its own
        /// sub-interaction. Otherwise the activity is asked, which may return null.
        /// </summary>
        public T GetSubInteraction<T>() where T : class
        {
            var result = this as T;
            if (result == null)
            {
                result = this.parentInteraction.GetSubInteraction<T>();
            }

            return result;
        }

        public void ShowSubInteraction(object subInteraction)
        {
            this.parentInteraction.ShowSubInteraction(subInteraction);
        }

        public object GetParameterBundle()
        {
            return this.parentInteraction.GetParameterBundle();
        }

        public void SetResult(object bundle, bool result)
        {
            this.parentInteraction.SetResult(bundle, result);
        }

        public void FinishInteraction()
        {
            this.parentInteraction.FinishInteraction();
        }

        public void ApplicationQuit()
        {
            this.parentInteraction.ApplicationQuit();
        }

        private M4APresenterActivity parentInteraction;
        private IM4APresenter presenter;
    }
}
