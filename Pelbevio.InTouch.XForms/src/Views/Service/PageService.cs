/*
 * Connects the page most recently injected for a given page type to caller-supplied callbacks and
 * to the screen-visibility hooks of that page's binding context. Inject keeps one instance per
 * page type in a static map of weak references. It detaches that instance from its previous page
 * and context, stores the new callbacks, and attaches to the page's events, its parent
 * NavigationPage and the device orientation service. Most handlers forward to the callbacks
 * through DeviceEx.InvokeOnMainThreadAsync. Appearing and Disappearing maintain IsVisible, which
 * gates OnShow/OnHide, orientation callbacks and title refreshes. The page, context and title view
 * are held weakly; the subscribed event delegates keep the service reachable while attached.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using Autofac;
using Pelbevio.Mobile.Common;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;
using Pelbevio.InTouch.XForms.Views.Customs;

namespace Pelbevio.InTouch.XForms.Views.Service
{
    internal sealed class PageService
    {
        #region Private variables

        /// <summary>
        /// Keyed by the page's runtime type, so two instances of one page class share a service,
        /// and a later Inject takes it over from the earlier page. An entry whose service has been
        /// collected is replaced on the next Inject for that type.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, WeakReference<PageService>> services = new ConcurrentDictionary<Type, WeakReference<PageService>>();
        private WeakReference<CustomTitleView> titleViewReference;
        private WeakReference<Page> pageReference;
        private WeakReference<object> bindingContextReference;

        #endregion

        #region Private constructors

        private PageService()
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Static and independent of any injected page. It returns false when no orientation
        /// service can be resolved, since CurrentOrientation then falls back to Undefined.
        /// </summary>
        public static bool IsLandscape => CurrentOrientation == Orientation.Landscape || CurrentOrientation == Orientation.FlippedLandscape;

        /// <summary>
        /// Width and Height read the resolved orientation service on each access and give 0 when no
        /// scope or service is available.
        /// </summary>
        public static double Width => DeviceOrientationService?.Width ?? 0;

        public static double Height => DeviceOrientationService?.Height ?? 0;

        #endregion

        #region Private properties

        private static Orientation CurrentOrientation => DeviceOrientationService?.CurrentOrientation ?? Orientation.Undefined;

        /// <summary>
        /// Resolved from the current scope on every access, so attaching and detaching each look
        /// the service up anew. It is null when no scope is set.
        /// </summary>
        private static IDeviceOrientation DeviceOrientationService => SoloDependencyProvider.Scope?.Resolve<IDeviceOrientation>();

        /// <summary>
        /// The Update* callbacks are replaced as a set by Inject. The queued handlers read them
        /// when their main-thread work runs, not when the event fires, so the callbacks current at
        /// that moment are used.
        /// </summary>
        private Action<object, Xamarin.Forms.PropertyChangingEventArgs> UpdateOnPagePropertyChanging
        {
            get;
            set;
        }

        private Action<object, PropertyChangedEventArgs> UpdateOnPagePropertyChanged
        {
            get;
            set;
        }

        private Action<object, NavigationEventArgs> UpdateOnPushed
        {
            get;
            set;
        }

        private Action<object, NavigationEventArgs> UpdateOnPopped
        {
            get;
            set;
        }

        private Action<object, NavigationEventArgs> UpdateOnPoppedToRoot
        {
            get;
            set;
        }

        private Action<object, System.ComponentModel.PropertyChangingEventArgs> UpdateOnBindingContextPropertyChanging
        {
            get;
            set;
        }

        private Action<object, PropertyChangedEventArgs> UpdateOnBindingContextPropertyChanged
        {
            get;
            set;
        }

        private Action<object> UpdateOnBindingContextChanging
        {
            get;
            set;
        }

        private Action<object> UpdateOnBindingContextChanged
        {
            get;
            set;
        }

        private Action UpdateOnAppearing
        {
            get;
            set;
        }

        private Action UpdateOnDisappearing
        {
            get;
            set;
        }

        private Action<object, OrientationChangedEventArgs> UpdateOnDeviceOrientationChanged
        {
            get;
            set;
        }

        /// <summary>
        /// True between the page's Appearing and Disappearing handlers and set only there. It gates
        /// Show, non-forced Hide, orientation callbacks and title refreshes. Inject leaves it
        /// unchanged.
        /// </summary>
        private bool IsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null once the title view has been collected, or when the page's title view is
        /// not a CustomTitleView.
        /// </summary>
        private CustomTitleView TitleView
        {
            get
            {
                CustomTitleView value = null;
                titleViewReference?.TryGetTarget(out value);
                return value;
            }
            set
            {
                if (TitleView == value)
                {
                    return;
                }

                titleViewReference = new WeakReference<CustomTitleView>(value);
            }
        }

        /// <summary>
        /// Prevents a second subscription to the same page events. It is set true before the page
        /// null check.
        /// </summary>
        private bool AttachedToPageEvents
        {
            get;
            set;
        }

        private bool AttachedToBindingContextEvents
        {
            get;
            set;
        }

        /// <summary>
        /// Setting a new page first detaches from the old one. That step reads this getter, so it
        /// must run before the reference is replaced. The setter then stores the page weakly, takes
        /// its binding context and title view, and subscribes to its events. Setting null clears
        /// only the reference; the binding context and title view keep their values. An equal page
        /// is ignored, which is why Inject sets null first.
        /// </summary>
        private Page Page
        {
            get
            {
                Page value = null;
                pageReference?.TryGetTarget(out value);
                return value;
            }
            set
            {
                if (Page == value)
                {
                    return;
                }

                this.DetachFromPageEvents();
                if (value != null)
                {
                    pageReference = new WeakReference<Page>(value);
                    this.BindingContext = value.BindingContext;
                    this.TitleView = NavigationPage.GetTitleView(value) as CustomTitleView;
                    this.AttachToPageEvents();
                }
                else
                {
                    pageReference = null;
                }
            }
        }

        /// <summary>
        /// Compares by reference. Hide and detach run before bindingContextReference changes,
        /// because both read this getter to reach the old context. On a visible page, switching
        /// from A to B calls A.OnHide if A reports itself visible, and B.OnShow if B reports itself
        /// hidden. The Changing and Changed callbacks are queued with the old and new context.
        /// Setting null hides and detaches without queuing callbacks.
        /// </summary>
        private object BindingContext
        {
            get
            {
                object value = null;
                bindingContextReference?.TryGetTarget(out value);
                return value;
            }
            set
            {
                object oldBindingContext = BindingContext;
                if (oldBindingContext == value)
                {
                    return;
                }

                this.Hide(true);
                this.DetachFromBindingContextEvents();
                if (value != null)
                {
                    DeviceEx.InvokeOnMainThreadAsync(() => { this.UpdateOnBindingContextChanging?.Invoke(oldBindingContext); });
                    bindingContextReference = new WeakReference<object>(value);
                    this.AttachToBindingContextEvents();
                    this.Show();
                    DeviceEx.InvokeOnMainThreadAsync(() => { this.UpdateOnBindingContextChanged?.Invoke(value); });
                }
                else
                {
                    bindingContextReference = null;
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A null page is ignored. The callbacks are cleared, and the old context and page are
        /// released, before the new callbacks are installed. Page is assigned last, after the new
        /// callbacks, so every event it subscribes to already has them.
        /// </summary>
        public static void Inject(Page page, Action<object, Xamarin.Forms.PropertyChangingEventArgs> updateOnPagePropertyChanging = null, Action<object, PropertyChangedEventArgs> updateOnPagePropertyChanged = null, Action<object> updateOnBindingContextChanging = null, Action<object> updateOnBindingContextChanged = null, Action<object, System.ComponentModel.PropertyChangingEventArgs> updateOnBindingContextPropertyChanging = null, Action<object, PropertyChangedEventArgs> updateOnBindingContextPropertyChanged = null, Action<object, NavigationEventArgs> updateOnPushed = null, Action<object, NavigationEventArgs> updateOnPopped = null, Action<object, NavigationEventArgs> updateOnPoppedToRoot = null, Action updateOnAppearing = null, Action updateOnDisappearing = null, Action<object, OrientationChangedEventArgs> updateOnDeviceOrientationChanged = null)
        {
            if (page is null)
            {
                return;
            }

            PageService service = null;
            // A missing entry and a collected target both lead to a fresh service. In the second
            // case AddOrUpdate overwrites the dead reference.
            services.TryGetValue(page.GetType(), out WeakReference<PageService> serviceRef);
            serviceRef?.TryGetTarget(out service);
            if (service == null)
            {
                service = new PageService();
                serviceRef = new WeakReference<PageService>(service);
                services.AddOrUpdate(
                    page.GetType(),
                    serviceRef,
                    (key, oldValue) => serviceRef
                );
            }

            service.UpdateOnPagePropertyChanging = null;
            service.UpdateOnPagePropertyChanged = null;
            service.UpdateOnBindingContextChanging = null;
            service.UpdateOnBindingContextChanged = null;
            service.UpdateOnBindingContextPropertyChanging = null;
            service.UpdateOnBindingContextPropertyChanged = null;
            service.UpdateOnPushed = null;
            service.UpdateOnPopped = null;
            service.UpdateOnPoppedToRoot = null;
            service.UpdateOnAppearing = null;
            service.UpdateOnDisappearing = null;
            service.UpdateOnDeviceOrientationChanged = null;
            // Runs a forced Hide on the old context and unsubscribes from it before the page is
            // released.
            service.BindingContext = null;
            // Detaches from the old page's events. The null also lets the Page setter accept the
            // same page instance again below.
            service.Page = null;
            service.UpdateOnPagePropertyChanging = updateOnPagePropertyChanging;
            service.UpdateOnPagePropertyChanged = updateOnPagePropertyChanged;
            service.UpdateOnBindingContextChanging = updateOnBindingContextChanging;
            service.UpdateOnBindingContextChanged = updateOnBindingContextChanged;
            service.UpdateOnBindingContextPropertyChanging = updateOnBindingContextPropertyChanging;
            service.UpdateOnBindingContextPropertyChanged = updateOnBindingContextPropertyChanged;
            service.UpdateOnPushed = updateOnPushed;
            service.UpdateOnPopped = updateOnPopped;
            service.UpdateOnPoppedToRoot = updateOnPoppedToRoot;
            service.UpdateOnAppearing = updateOnAppearing;
            service.UpdateOnDisappearing = updateOnDisappearing;
            service.UpdateOnDeviceOrientationChanged = updateOnDeviceOrientationChanged;
            // Attaching takes the page's binding context, title view and events. Show acts here
            // only if IsVisible is already true from an earlier Appearing of this page type.
            service.Page = page;
        }

        /// <summary>
        /// Looks the flag up by the page's type, so any visible page of that class counts, and a
        /// type with no service gives false. When the page is visible and modals are open, it must
        /// also be the top modal. With a modal stack of [A, B], A reports false.
        /// </summary>
        public static bool IsPageVisible(Page page)
        {
            bool isVisible = false;
            if (PageService.services.TryGetValue(page.GetType(), out WeakReference<PageService> serviceRef) && serviceRef.TryGetTarget(out PageService service))
            {
                isVisible = service.IsVisible;
            }

            if (isVisible)
            {
                INavigation navgation = Application.Current.MainPage.Navigation;
                if (navgation.ModalStack.Count > 0)
                {
                    isVisible = navgation.ModalStack[navgation.ModalStack.Count - 1] == page;
                }
            }

            return isVisible;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads this.Page, so the page reference must be stored before this runs. The orientation
        /// handler is added to the service resolved at this moment.
        /// </summary>
        private void AttachToPageEvents()
        {
            if (AttachedToPageEvents)
            {
                return;
            }

            AttachedToPageEvents = true;
            Page page = this.Page;
            if (page != null)
            {
                page.Appearing += this.OnAppearing;
                page.Disappearing += this.OnDisappearing;
                page.PropertyChanging += this.OnPagePropertyChanging;
                page.PropertyChanged += this.OnPagePropertyChanged;
                page.BindingContextChanged += this.OnBindingContextChanged;
                IDeviceOrientation deviceOrientationService = DeviceOrientationService;
                if (deviceOrientationService != null)
                {
                    deviceOrientationService.OrientationChanged += this.OnDeviceOrientationChanged;
                }

                // Navigation events are attached only if the page already sits in a
                // NavigationPage. Later parent changes are handled by the page property handlers.
                this.AttachToParentNavigationPageEvents();
            }
        }

        private void AttachToParentNavigationPageEvents()
        {
            if (this.Page.Parent is NavigationPage navigationPage)
            {
                navigationPage.Pushed += this.OnPushed;
                navigationPage.Popped += this.OnPopped;
                navigationPage.PoppedToRoot += this.OnPoppedToRoot;
            }
        }

        /// <summary>
        /// If the page has been collected, only the orientation handler can be removed.
        /// </summary>
        private void DetachFromPageEvents()
        {
            if (!AttachedToPageEvents)
            {
                return;
            }

            AttachedToPageEvents = false;
            IDeviceOrientation deviceOrientationService = DeviceOrientationService;
            if (deviceOrientationService != null)
            {
                // The orientation service outlives the page, so its handler goes even when the
                // page is collected.
                deviceOrientationService.OrientationChanged -= this.OnDeviceOrientationChanged;
            }

            Page page = this.Page;
            if (page != null)
            {
                page.Appearing -= this.OnAppearing;
                page.Disappearing -= this.OnDisappearing;
                page.PropertyChanging -= this.OnPagePropertyChanging;
                page.PropertyChanged -= this.OnPagePropertyChanged;
                page.BindingContextChanged -= this.OnBindingContextChanged;
                this.DetachFromParentNavigationPageEvents();
            }
        }

        /// <summary>
        /// Must run while Parent still points to the old NavigationPage, which is why
        /// OnPagePropertyChanging calls it before the change.
        /// </summary>
        private void DetachFromParentNavigationPageEvents()
        {
            if (this.Page.Parent is NavigationPage navigationPage)
            {
                navigationPage.Pushed -= this.OnPushed;
                navigationPage.Popped -= this.OnPopped;
                navigationPage.PoppedToRoot -= this.OnPoppedToRoot;
            }
        }

        /// <summary>
        /// Subscribes only to the interfaces the context implements. A null context, or one with
        /// neither interface, still sets the flag.
        /// </summary>
        private void AttachToBindingContextEvents()
        {
            if (AttachedToBindingContextEvents)
            {
                return;
            }

            AttachedToBindingContextEvents = true;
            object bindingContext = this.BindingContext;
            if (bindingContext != null)
            {
                if (bindingContext is INotifyPropertyChanging notifyPropertyChanging)
                {
                    notifyPropertyChanging.PropertyChanging += this.OnBindingContextPropertyChanging;
                }

                if (bindingContext is INotifyPropertyChanged notifyPropertyChanged)
                {
                    notifyPropertyChanged.PropertyChanged += this.OnBindingContextPropertyChanged;
                }
            }
        }

        private void DetachFromBindingContextEvents()
        {
            if (!AttachedToBindingContextEvents)
            {
                return;
            }

            AttachedToBindingContextEvents = false;
            object bindingContext = this.BindingContext;
            if (bindingContext != null)
            {
                if (bindingContext is INotifyPropertyChanging notifyPropertyChanging)
                {
                    notifyPropertyChanging.PropertyChanging -= this.OnBindingContextPropertyChanging;
                }

                if (bindingContext is INotifyPropertyChanged notifyPropertyChanged)
                {
                    notifyPropertyChanged.PropertyChanged -= this.OnBindingContextPropertyChanged;
                }
            }
        }

        /// <summary>
        /// IsVisible is set first, so that the Show in the BindingContext setter and the Show at
        /// the end both act. The explicit attach is needed because the setter returns early when
        /// the context is unchanged. Without it, the subscriptions removed in OnDisappearing would
        /// stay off.
        /// </summary>
        private void OnAppearing(object sender, EventArgs e)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                this.IsVisible = true;
                this.UpdateOnAppearing?.Invoke();
                this.BindingContext = this.Page?.BindingContext;
                this.AttachToBindingContextEvents();
                // Queues its own main-thread call and checks IsVisible again when that call runs.
                this.RefreshTitleView();
                this.Show();
            });
        }

        /// <summary>
        /// IsVisible is cleared before Hide, because the non-forced Hide acts only on a hidden
        /// page. Context property changes stop reaching the callbacks until the next Appearing.
        /// </summary>
        private void OnDisappearing(object sender, EventArgs e)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                this.IsVisible = false;
                this.UpdateOnDisappearing?.Invoke();
                this.DetachFromBindingContextEvents();
                this.Hide();
            });
        }

        private void OnPagePropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            // The detach runs synchronously rather than in the queued work, because Parent still
            // holds the old value during this event.
            if (e.PropertyName == "Parent")
            {
                this.DetachFromParentNavigationPageEvents();
            }

            DeviceEx.InvokeOnMainThreadAsync(() => { this.UpdateOnPagePropertyChanging?.Invoke(sender, e); });
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Attaches to the new parent right away. A parent that is not a NavigationPage
            // attaches nothing.
            if (e.PropertyName == "Parent")
            {
                this.AttachToParentNavigationPageEvents();
            }

            DeviceEx.InvokeOnMainThreadAsync(() => { this.UpdateOnPagePropertyChanged?.Invoke(sender, e); });
        }

        private void OnPushed(object sender, NavigationEventArgs navigationEventArgs)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                this.UpdateOnPushed?.Invoke(sender, navigationEventArgs);
                // Passes the sending navigation page to the title refresh. A sender that is not an
                // Element passes null.
                CustomTitleView.RefreshAllNecessaryCustomTitleViews(sender as Element);
            });
        }

        private void OnPopped(object sender, NavigationEventArgs navigationEventArgs)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                this.UpdateOnPopped?.Invoke(sender, navigationEventArgs);
                CustomTitleView.RefreshAllNecessaryCustomTitleViews(sender as Element);
            });
        }

        private void OnPoppedToRoot(object sender, NavigationEventArgs navigationEventArgs)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                this.UpdateOnPoppedToRoot?.Invoke(sender, navigationEventArgs);
                CustomTitleView.RefreshAllNecessaryCustomTitleViews(sender as Element);
            });
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            // Runs on the raising thread. The setter itself queues the Changing and Changed
            // callbacks.
            this.BindingContext = this.Page?.BindingContext;
        }

        private void OnBindingContextPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            DeviceEx.InvokeOnMainThreadAsync(() => { this.UpdateOnBindingContextPropertyChanging?.Invoke(sender, e); });
        }

        private void OnBindingContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DeviceEx.InvokeOnMainThreadAsync(() => { this.UpdateOnBindingContextPropertyChanged?.Invoke(sender, e); });
        }

        private void OnDeviceOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                // Visibility is checked when the queued work runs, so a page that disappeared in
                // between gets no orientation callback.
                if (this.IsVisible)
                {
                    this.UpdateOnDeviceOrientationChanged?.Invoke(sender, e);
                }
            });
        }

        /// <summary>
        /// Calls OnShow only on a visible page whose context reports itself not visible, so
        /// repeated Show calls do not repeat OnShow.
        /// </summary>
        private void Show()
        {
            if (IsVisible && this.BindingContext is IScreenVisibilityAware screenVisibilityAware)
            {
                if (!screenVisibilityAware.IsVisible)
                {
                    screenVisibilityAware.OnShow();
                }
            }
        }

        /// <summary>
        /// Without force it acts only once the page is hidden. Force is used when a context is
        /// replaced on a page that may still be visible. OnHide is called only on a context that
        /// reports itself visible.
        /// </summary>
        private void Hide(bool force = false)
        {
            if (!IsVisible || force)
            {
                if (this.BindingContext is IScreenVisibilityAware screenVisibilityAware)
                {
                    if (screenVisibilityAware.IsVisible)
                    {
                        screenVisibilityAware.OnHide();
                    }
                }
            }
        }

        private void RefreshTitleView()
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                // Skipped if the page is hidden by the time this runs; a collected or missing
                // title view is also skipped.
                if (this.IsVisible)
                {
                    this.TitleView?.Refresh();
                }
            });
        }

        #endregion
    }
}
