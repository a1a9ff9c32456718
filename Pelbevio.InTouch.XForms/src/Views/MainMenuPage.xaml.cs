/*
 * Builds the app's tabbed main menu. Tours, messages and settings tabs are always added, and a
 * documents tab and a scanning tab are inserted or removed to match two flags on the main menu
 * view model. Each tab's NavigationPage is created on first access and then cached, so reference
 * comparisons against it stay valid. The constructor registers change callbacks with PageService,
 * sets the view model, adds the fixed tabs and then refreshes the optional ones. Selecting the
 * scanning tab notifies the view model and switches back to the previous tab when there is one;
 * selecting messages scrolls to the end and marks messages read.
 */
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Effects;
using Pelbevio.InTouch.XForms.ViewModels;
using Pelbevio.InTouch.XForms.Views.Service;
using System;
using Xamarin.Forms;
using Pelbevio.InTouch.XForms.Views.Customs;

namespace Pelbevio.InTouch.XForms.Views
{
    public partial class MainMenuPage : TabbedPage
    {
        /// <summary>
        /// Used only to hide the keyboard whenever the selected tab changes.
        /// </summary>
        private readonly IKeyboardManager keyboardManager;
        private NavigationPage toursPage;
        private NavigationPage messagesPage;
        private NavigationPage documentsPage;
        private NavigationPage scanningPage;
        private NavigationPage settingsPage;

        public MainMenuPage(IMainMenuViewModel viewModel, IKeyboardManager keyboardManager)
        {
            InitializeComponent();

            // The callbacks are registered before BindingContext is assigned, so the assignment on
            // the next line can reach them.
            PageService.Inject(this, updateOnBindingContextChanged: UpdateOnBindingContextChanged, updateOnBindingContextPropertyChanged: UpdateOnBindingContextPropertyChanged);

            BindingContext = viewModel;

            this.keyboardManager = keyboardManager;

            if (Device.RuntimePlatform == Device.Android)
            {
                // The effect is added only on Android; other platforms keep the default tab bar.
                Effects.Add(new NoShiftEffect());
            }

            InitTabs();
            // The refresh is repeated here because RefreshTab returns early while Children is
            // empty, so any refresh before InitTabs leaves the optional tabs out.
            UpdateOnBindingContextChanged(BindingContext);
        }

        #region Propterties

        /// <summary>
        /// Reading any of these properties creates and caches the page, so the same instance is
        /// returned every time, as Children.Contains and the == checks need.
        /// </summary>
        public NavigationPage ToursPage
        {
            get
            {
                if (toursPage == null)
                {
                    toursPage = new NavigationPage(new ToursListPage())
                    {
                        IconImageSource = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-truck.svg".GetResource(default(Color), null, ImageResourceExtension.ImageResourceType.Svg),
                        Title = Strings.Menu_Tour
                    };
                }

                return toursPage;
            }
        }

        public NavigationPage MessagesPage
        {
            get
            {
                if (messagesPage == null)
                {
                    messagesPage = new NavigationPage(new MessagesPage())
                    {
                        IconImageSource = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-chat.svg".GetResource(default(Color), null, ImageResourceExtension.ImageResourceType.Svg),
                        Title = Strings.Menu_Messages
                    };
                }

                return messagesPage;
            }
        }

        public NavigationPage ScanningPage
        {
            get
            {
                if (scanningPage == null)
                {
                    // The scanning tab wraps an empty Page. Selecting it calls ShowScanningTab
                    // instead of showing content of its own.
                    scanningPage = new NavigationPage(new Page())
                    {
                        IconImageSource = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-barcode.svg".GetResource(default(Color), null, ImageResourceExtension.ImageResourceType.Svg),
                        Title = Strings.Menu_Scanning
                    };
                }

                return scanningPage;
            }
        }

        public NavigationPage DocumentsPage
        {
            get
            {
                if (documentsPage == null)
                {
                    documentsPage = new NavigationPage(new DocumentsPage())
                    {
                        IconImageSource = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-checklist.svg".GetResource(default(Color), null, ImageResourceExtension.ImageResourceType.Svg),
                        Title = Strings.Menu_Documents
                    };
                }

                return documentsPage;
            }
        }

        public NavigationPage SettingsPage
        {
            get
            {
                if (settingsPage == null)
                {
                    settingsPage = new NavigationPage(new SettingsPage())
                    {
                        IconImageSource = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-cog-regular.svg".GetResource(default(Color), null, ImageResourceExtension.ImageResourceType.Svg),
                        Title = Strings.Menu_Settings
                    };
                }

                return settingsPage;
            }
        }

        /// <summary>
        /// Holds the last selected tab other than scanning, so the selection can be moved back to
        /// it.
        /// </summary>
        private Page LastPage { get; set; }

        #endregion

        #region Overrides

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // Runs on every tab switch, before the checks for specific tabs.
            keyboardManager?.HideKeyboard();

            // compute LastPage and current page
            if (CurrentPage == ScanningPage)
            {
                (BindingContext as IMainMenuViewModel)?.ShowScanningTab();

                if (LastPage != null)
                {
                    // The switch is posted to the main thread instead of done inline. Setting
                    // CurrentPage raises this override again for LastPage, which goes to the else
                    // branch and is stored again. If scanning is the first tab chosen, LastPage is
                    // null and the selection stays on scanning.
                    _ = DeviceEx.InvokeOnMainThreadAsync(() => CurrentPage = LastPage);
                }
            }
            else
            {
                if (CurrentPage == MessagesPage)
                {
                    // Scrolling and marking as read are posted to the main thread rather than run
                    // inside the selection change. The task returned by the mark-as-read call is
                    // not awaited.
                    _ = DeviceEx.InvokeOnMainThreadAsync(() =>
                    {
                        (MessagesPage?.CurrentPage as MessagesPage)?.ScrollToEnd();
                        _ = (MessagesPage?.CurrentPage?.BindingContext as IMessageListViewModel)?.MarkMessagesAsReadAsync();
                    });
                }

                LastPage = CurrentPage;
            }
        }

        #endregion

        #region Private methods

        private void UpdateOnBindingContextChanged(object bindingContext)
        {
            RefreshDocumentsTab();
            RefreshScanningTab();
        }

        /// <summary>
        /// Property names other than these two are ignored.
        /// </summary>
        private void UpdateOnBindingContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IMainMenuViewModel.IsDocumentsTab):
                    RefreshDocumentsTab();
                    break;
                case nameof(IMainMenuViewModel.IsScanningTab):
                    RefreshScanningTab();
                    break;
            }
        }

        private void InitTabs()
        {
            // Adds the three fixed tabs. The optional tabs get their positions from this count.
            Children.Add(ToursPage);
            Children.Add(MessagesPage);
            Children.Add(SettingsPage);
        }

        private void RefreshDocumentsTab()
        {
            // Places documents before the last child. With the three fixed tabs the index is 2,
            // giving Tours, Messages, Documents, Settings.
            RefreshTab(Children.Count - 1, DocumentsPage, () => (BindingContext as IMainMenuViewModel)?.IsDocumentsTab == true);
        }

        private void RefreshScanningTab()
        {
            // Places scanning at the middle, rounded up. With 3 children, ceil(1.5) = 2 gives
            // Tours, Messages, Scanning, Settings. With 4 children, including documents, ceil(2.0)
            // = 2 puts scanning before Documents.
            RefreshTab((int)Math.Ceiling(Children.Count / 2d), ScanningPage, () => (BindingContext as IMainMenuViewModel)?.IsScanningTab == true);
        }

        /// <summary>
        /// The index is computed from the child count before any insert. The check returns whether
        /// the tab should be shown; the page is inserted if it is wanted and missing, moved if it
        /// is wanted but at a different index, and removed if it is unwanted.
        /// </summary>
        private void RefreshTab(int index, Page page, Func<bool> check)
        {
            if (Children == null || Children.Count == 0 || page == null)
            {
                return;
            }

            bool documentsTab = check();
            bool documentsTabAdded = Children.Contains(page);
            if (documentsTab && !documentsTabAdded)
            {
                Children.Insert(index, page);
            }
            else if (documentsTab && Children[index] != page)
            {
                // The page is removed before it is reinserted, so it never appears twice.
                Children.Remove(page);
                Children.Insert(index, page);
            }
            else if (!documentsTab && documentsTabAdded)
            {
                Children.Remove(page);
            }
        }

        #endregion
    }
}
