using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Input;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// Base object for all the other ViewModels in this namespace.
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyChanged, IViewModelBase
    {
        #region Properties

        private bool isVisible;

        /// <summary>
        /// True when the ViewModel is currently displayed on the UI.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            private set => SetValue(ref isVisible, value);
        }

        /// <summary>
        /// Context of this ViewModel, providing access to different repositories and services.
        /// </summary>
        public virtual IViewModelContext ViewModelContext { get;  }

        private string subtitle = string.Empty;

        /// <summary>
        /// The page subtitle, displayed in the <see cref="Xamarin.Forms.NavigationPage"/> instance.
        /// </summary>
        public string Subtitle
        {
            get => subtitle;
            // Null is stored as an empty string, so bindings never receive null.
            protected set => SetValue(ref subtitle, value ?? string.Empty);
        }

        private string title = string.Empty;

        /// <summary>
        /// The page title, displayed in the <see cref="Xamarin.Forms.NavigationPage"/> instance.
        /// </summary>
        public string Title
        {
            get => title;
            // Null is stored as an empty string, so bindings never receive null.
            protected set => SetValue(ref title, value ?? string.Empty);
        }

        protected ViewModelBase(IViewModelContext viewModelContext)
        {
            ViewModelContext = viewModelContext;
        }
        #endregion

        /// <inheritdoc />
        public virtual void OnShow()
        {
            // Logs the visibility before and after the change, so repeated calls show up in the
            // trace.
            Log.Trace($"++Show: ViewModel is already shown {IsVisible}");

            IsVisible = true;

            Log.Trace($"--Show: ViewModel is already shown {IsVisible}");
        }

        /// <inheritdoc />
        public virtual void OnHide()
        {
            Log.Trace($"++Hide: ViewModel is already hidden {!IsVisible}");

            IsVisible = false;
            Log.Trace($"--Hide: ViewModel is already hidden {!IsVisible}");
        }

        protected override void Dispose(bool disposing)
        {
            Log.Trace($"++Dispose: ViewModel is already disposed {IsDisposed}");

            // A second Dispose does nothing.
            if (IsDisposed) return;

            if (disposing)
            {
                // A view model disposed while shown runs OnHide first, so hide logic in overrides
                // still runs; this happens only on explicit disposal, not from a finaliser.
                if(IsVisible)
                {
                    OnHide();
                }
            }

            base.Dispose(disposing);

            Log.Trace($"--Dispose: ViewModel is already disposed {IsDisposed}");
        }

    }
}
