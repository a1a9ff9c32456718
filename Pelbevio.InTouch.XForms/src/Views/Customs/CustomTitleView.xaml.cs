/*
 * Builds a navigation-bar title view that shows the page's title and subtitle and turns
 * CustomToolbarItems into buttons. Items come from the title view of the parent page and, while
 * Inherent stays true, from the title views of its ancestors. Visible items whose command can run,
 * or is busy, are sorted by Priority and placed into left, middle or right stacks. Secondary items
 * instead fill a list that an extra overflow button opens as a single-choice dialog. Every rebuild
 * is queued on the main thread and starts from Clear, which resets the reusable button and action
 * sheet pools. Changes to the binding context, the item collection, item properties and command
 * CanExecute state all lead back to a rebuild, and a title view hosted directly by a
 * NavigationPage or MultiPage forwards the rebuild to its child pages instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Autofac;

using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using Pelbevio.InTouch.XForms.Views.Service;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts.Logger;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:Fields should be private", Justification = "Code quality will be fixed later, because code base in general need to be changed")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("BCLHeuristics", "BCL0015:Please annotate the parameter of {0} with the proper [Nullable] annotations.", Justification = "<Pending>")]
    public partial class CustomTitleView : Grid
    {
        /// <summary>
        /// Callbacks run in order: ToolbarItemsChanging while the old collection is still set, so
        /// it can be unhooked, then ToolbarItemsChanged once the new one is stored, which hooks it
        /// and rebuilds the bar.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:Field names should not contain underscore", Justification = "Code quality will be fixed later, because code base in general need to be changed")]
        public static readonly BindableProperty ToolbarItemsProperty = BindableProperty.Create(nameof(ToolbarItems), typeof(IEnumerable<CustomToolbarItem>), typeof(CustomTitleView), default(IEnumerable<CustomToolbarItem>), BindingMode.OneWay, null, ToolbarItemsChanged, ToolbarItemsChanging);

        /// <summary>
        /// When false, the title label stays hidden even if the bound IPageHeader supplies a
        /// non-blank Title.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:Field names should not contain underscore", Justification = "Code quality will be fixed later, because code base in general need to be changed")]
        public static readonly BindableProperty IsTitleVisibleProperty = BindableProperty.Create(nameof(IsTitleVisible), typeof(bool), typeof(CustomTitleView), true, BindingMode.OneWay, null);

        /// <summary>
        /// When false, the subtitle label stays hidden whatever Subtitle the bound IPageHeader
        /// holds.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:Field names should not contain underscore", Justification = "Code quality will be fixed later, because code base in general need to be changed")]
        public static readonly BindableProperty IsSubtitleVisibleProperty = BindableProperty.Create(nameof(IsSubtitleVisible), typeof(bool), typeof(CustomTitleView), true, BindingMode.OneWay, null);

        /// <summary>
        /// When true, which is the default, items from title views further up the Parent chain are
        /// appended to this view's own items. When false, GetAllNecessaryToolbarItems stops at this
        /// view.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:Field names should not contain underscore", Justification = "Code quality will be fixed later, because code base in general need to be changed")]
        public static readonly BindableProperty InherentProperty = BindableProperty.Create(nameof(Inherent), typeof(bool), typeof(CustomTitleView), true, BindingMode.OneWay, null);

        /// <summary>
        /// When true, no overflow button is added, so Secondary items are still collected but
        /// cannot be opened from this bar.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:Field names should not contain underscore", Justification = "Code quality will be fixed later, because code base in general need to be changed")]
        public static readonly BindableProperty PrimariesOnlyProperty = BindableProperty.Create(nameof(PrimariesOnly), typeof(bool), typeof(CustomTitleView), false, BindingMode.OneWay, null);

        /// <summary>
        /// Width and height given to buttons whose item has an ImageSource, and to their images.
        /// </summary>
        protected const int ToolbarItemIconSize = 30;

        /// <summary>
        /// Supplies the token passed to every UpdateToolbarItems call. The token is checked only
        /// when the queued main-thread work actually runs.
        /// </summary>
        private readonly CancellationTokenHelper updateCancellationTokenHelper = new CancellationTokenHelper();
        private readonly ILog log = Mobile.Common.Logger.LogManager.GetLogger(typeof(CustomTitleView));

        /// <summary>
        /// Pool of buttons reused across rebuilds. availableToolbarItemButtonIndex counts how many
        /// the current build has handed out, and Clear sets it back to zero, so existing buttons
        /// are rebound rather than recreated.
        /// </summary>
        private readonly List<CustomButton> availableToolbarItemButtons = new List<CustomButton>();
        /// <summary>
        /// Same reuse scheme for the entries of the secondary dialog, counted by
        /// availableActionSheetItemIndex.
        /// </summary>
        private readonly List<ActionSheetItem<CustomTitleView>> availableActionSheetItems = new List<ActionSheetItem<CustomTitleView>>();

        /// <summary>
        /// Secondary entries of the current build, in Priority order. Clear empties it, and
        /// OpenSecondaryToolbarItems passes it as the dialog's choices.
        /// </summary>
        private readonly List<ActionSheetItem<CustomTitleView>> SecondaryToolbarItems = new List<ActionSheetItem<CustomTitleView>>();

        private int availableToolbarItemButtonIndex;
        private int availableActionSheetItemIndex;

        /// <summary>
        /// Last allocated size, kept so font sizes are recomputed only when the size really
        /// changes.
        /// </summary>
        private double lastWidth;
        private double lastHeight;

        public CustomTitleView()
        {
            this.InitializeComponent();

            // Overflow button shown when the current build has Secondary entries. It goes straight
            // through CreatePrimaryToolbarItem, so its Secondary Order is never read when placing
            // it.
            this.SecondaryToolbarItem = new CustomToolbarItem
            {
                Text = Strings.StationDetail_Functions,
                ImageSource = ImageResourceExtension.GetResource("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-context.svg", default(Color), null, ImageResourceExtension.ImageResourceType.SVG)!,
                Order = ToolbarItemOrder.Secondary,
                Command = new CustomCommand(() => this.OpenSecondaryToolbarItems()),
                Priority = int.MaxValue,
            };

            this.BackCommand = new CustomCommand(() => this.Back());

            var tapRecognizer = new TapGestureRecognizer();
            // One recognizer is shared by Title and Subtitle. Tapping either acts as back only
            // while the left stack holds no buttons.
            tapRecognizer.Tapped += (sender, args) =>
            {
                if (!this.LeftToolbarItems.Children.Any())
                {
                    this.BackCommand.Execute(null);
                }
            };

            this.Title.GestureRecognizers.Add(tapRecognizer);
            this.Subtitle.GestureRecognizers.Add(tapRecognizer);
        }

        public IEnumerable<CustomToolbarItem> ToolbarItems
        {
            get => (IEnumerable<CustomToolbarItem>)this.GetValue(ToolbarItemsProperty);
            set => this.SetValue(ToolbarItemsProperty, value);
        }

        public bool IsTitleVisible
        {
            get => (bool)this.GetValue(IsTitleVisibleProperty);
            set => this.SetValue(IsTitleVisibleProperty, value);
        }

        public bool IsSubtitleVisible
        {
            get => (bool)this.GetValue(IsSubtitleVisibleProperty);
            set => this.SetValue(IsSubtitleVisibleProperty, value);
        }

        public bool Inherent
        {
            get => (bool)this.GetValue(InherentProperty);
            set => this.SetValue(InherentProperty, value);
        }

        public bool PrimariesOnly
        {
            get => (bool)this.GetValue(PrimariesOnlyProperty);
            set => this.SetValue(PrimariesOnlyProperty, value);
        }

        /// <summary>
        /// Resolved once, when the type is first used, from the application resource dictionary,
        /// with 14 passed as the fallback. Application.Current must therefore exist before the type
        /// is first touched.
        /// </summary>
        protected static double FontSizeMedium { get; } = DictionaryUtility.ResolveValueFromDictionary<double>(Application.Current.Resources, "FontSize.Medium", 14d, null);

        protected static double FontSizeMediumSmall { get; } = DictionaryUtility.ResolveValueFromDictionary<double>(Application.Current.Resources, "FontSize.MediumSmall", 14d, null);

        protected static double FontSizeMicro { get; } = DictionaryUtility.ResolveValueFromDictionary<double>(Application.Current.Resources, "FontSize.Micro", 14d, null);

        /// <summary>
        /// Context whose PropertyChanged handler is attached. It is kept so the handler can still
        /// be removed after BindingContext has already moved on.
        /// </summary>
        private object? LastBindingContext { get; set; }

        private CustomToolbarItem SecondaryToolbarItem { get; }

        private CustomCommand BackCommand { get; }

        /// <summary>
        /// Set during a build when any left-positioned item asks to hide the back button. Clear
        /// resets it to false.
        /// </summary>
        private bool HideBackButton { get; set; }

        /// <summary>
        /// True when the Parent is a NavigationPage or MultiPage. Such a title view builds nothing
        /// itself and refreshes the title views of the child pages instead.
        /// </summary>
        private bool IsMultiPageOnly { get; set; }

        /// <summary>
        /// Walks down from element: a NavigationPage leads to its CurrentPage, a MultiPage to each
        /// child, and any other element has its own CustomTitleView, if it has one, rebuilt.
        /// Example: for a TabbedPage inside a NavigationPage, the tabbed page is reached as
        /// CurrentPage, and then every tab's title view is rebuilt.
        /// </summary>
        public static void RefreshAllNecessaryCustomTitleViews(Element element)
        {
            if (element is NavigationPage navigationPage)
            {
                RefreshAllNecessaryCustomTitleViews(navigationPage.CurrentPage);
            }
            else if (element is MultiPage<Page> multiPage)
            {
                var pages = multiPage.Children;
                foreach (var page in pages ?? Enumerable.Empty<Page>())
                {
                    RefreshAllNecessaryCustomTitleViews(page);
                }
            }
            else if (element != null)
            {
                var customTitleView = NavigationPage.GetTitleView(element) as CustomTitleView;
                customTitleView?.UpdateToolbarItems(customTitleView.updateCancellationTokenHelper.Token);
            }
        }

        /// <summary>
        /// Entry point for the item and command change handlers, following the same multi-page
        /// forwarding as UpdateToolbarItems.
        /// </summary>
        public void Refresh()
        {
            if (this.IsMultiPageOnly)
            {
                RefreshAllNecessaryCustomTitleViews(this.Parent);
            }
            else
            {
                this.UpdateToolbarItems(this.updateCancellationTokenHelper.Token);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Must be decided before UpdateToolbarItems runs, because the rebuild branches on it.
            this.IsMultiPageOnly = this.Parent is MultiPage<Page> || this.Parent is NavigationPage;
            this.UpdateTitleAndSubTitle();
            this.UpdateToolbarItems(this.updateCancellationTokenHelper.Token);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaches from the previous context before recording the new one. The order matters,
            // because LastBindingContext is the only reference left to the old context.
            this.UnSubscribeBindingContextPropertyChangedEvent();
            this.LastBindingContext = this.BindingContext;

            // The items are not children of this view, so the context is pushed into each of them
            // by hand. Any bindings they hold then resolve against the same context.
            foreach (var toolbarItem in this.ToolbarItems ?? Enumerable.Empty<CustomToolbarItem>())
            {
                toolbarItem.BindingContext = this.BindingContext;
            }

            this.UpdateTitleAndSubTitle();
            this.UpdateToolbarItems(this.updateCancellationTokenHelper.Token);
            this.SubscribeBindingContextPropertyChangedEvent();
        }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // These properties only refresh the labels. A change to Inherent or PrimariesOnly does
            // not start a toolbar rebuild here.
            if (propertyName == nameof(this.Inherent)
                || propertyName == nameof(this.IsTitleVisible)
                || propertyName == nameof(this.IsSubtitleVisible)
                || propertyName == nameof(this.PrimariesOnly))
            {
                this.UpdateTitleAndSubTitle();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The double.Epsilon comparison treats any difference at all as a change. Repeated
            // layout passes with the same size skip the font update.
            if (Math.Abs(width - this.lastWidth) > double.Epsilon || Math.Abs(height - this.lastHeight) > double.Epsilon)
            {
                this.lastWidth = width;
                this.lastHeight = height;

                this.AdjustFontSize();
            }
        }

        /// <summary>
        /// Runs before the new value is stored, so ToolbarItems still returns the old collection
        /// here. Both the collection handler and every item's handlers are removed from it.
        /// </summary>
        private static void ToolbarItemsChanging(BindableObject bindable, object? oldValue, object? newValue)
        {
            if (bindable is CustomTitleView thisControl)
            {
                if (thisControl.ToolbarItems is INotifyCollectionChanged notifyCollectionChanged)
                {
                    notifyCollectionChanged.CollectionChanged -= thisControl.OnToolbarItemCollectionChanged;
                }

                var items = thisControl.ToolbarItems;
                if (items != null)
                {
                    thisControl.UnSubscribeToolbarItemPropertyChangeEvents(items);
                }
            }
        }

        /// <summary>
        /// Runs after the value is stored, so ToolbarItems is the new collection. The subscriptions
        /// mirror ToolbarItemsChanging, and then the bar is rebuilt. A null collection simply leads
        /// to a rebuild without items from this view.
        /// </summary>
        private static void ToolbarItemsChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            if (bindable is CustomTitleView thisControl)
            {
                if (thisControl.ToolbarItems is INotifyCollectionChanged notifyCollectionChanged)
                {
                    notifyCollectionChanged.CollectionChanged += thisControl.OnToolbarItemCollectionChanged;
                }

                var items = thisControl.ToolbarItems;
                if (items != null)
                {
                    thisControl.SubscribeToolbarItemPropertyChangeEvents(items);
                }

                thisControl.UpdateToolbarItems(thisControl.updateCancellationTokenHelper.Token);
            }
        }

        /// <summary>
        /// Gathers items from element up through its ancestors, in that order. Example: page P
        /// whose title view is inherent, inside a NavigationPage N whose title view has Inherent
        /// false, yields P's items followed by N's and then stops. An element without a
        /// CustomTitleView counts as inherent, so the search continues to its parent. Reaching null
        /// ends the recursion.
        /// </summary>
        private static IEnumerable<CustomToolbarItem> GetAllNecessaryToolbarItems(Element? element)
        {
            if (element == null)
            {
                return Enumerable.Empty<CustomToolbarItem>();
            }

            var customTitleView = NavigationPage.GetTitleView(element) as CustomTitleView;

            var toolbarItems = customTitleView?.ToolbarItems ?? Enumerable.Empty<CustomToolbarItem>();

            return customTitleView?.Inherent != false ? toolbarItems.Concat(GetAllNecessaryToolbarItems(element.Parent)) : toolbarItems;
        }

        /// <summary>
        /// Hands out the next pooled button, creating one only when the pool is used up. Example:
        /// with three pooled buttons and index 1, the button at index 1 is rebound and the index
        /// becomes 2. With index 3, a fourth button is created and added to the pool.
        /// </summary>
        private CustomButton? GetOrCreateToolbarItemButton(CustomToolbarItem toolbarItem)
        {
            if (toolbarItem == null)
            {
                return null;
            }

            CustomButton button;

            if (this.availableToolbarItemButtonIndex >= this.availableToolbarItemButtons.Count)
            {
                button = new CustomButton
                {
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.Center,
                    ImageHorizontalOptions = LayoutOptions.Center,
                    ImageVerticalOptions = LayoutOptions.Center,
                    IsFlatButton = true,
                };

                this.availableToolbarItemButtons.Add(button);
            }
            else
            {
                button = this.availableToolbarItemButtons[this.availableToolbarItemButtonIndex];
            }

            // The button's BindingContext becomes the item, so the bindings below read Command,
            // CommandParameter, Text or ImageSource from the item by name. Later changes to those
            // item properties then flow into the button.
            button.BindingContext = toolbarItem;
            button.Command = toolbarItem.Command;
            button.CommandParameter = toolbarItem.CommandParameter;
            button.SetBinding(CustomButton.CommandProperty, nameof(toolbarItem.Command));
            button.SetBinding(CustomButton.CommandParameterProperty, nameof(toolbarItem.CommandParameter));

            // Items without an image are shown as white text; items with one are shown as a
            // fixed-size icon.
            if (toolbarItem.ImageSource == null)
            {
                button.Text = toolbarItem.Text;
                button.TextColor = Color.White;
                button.SetBinding(CustomButton.TextProperty, nameof(toolbarItem.Text));
            }
            else
            {
                button.WidthRequest = ToolbarItemIconSize;
                button.HeightRequest = ToolbarItemIconSize;
                button.ImageWidthRequest = ToolbarItemIconSize;
                button.ImageHeightRequest = ToolbarItemIconSize;
                button.ImageSource = toolbarItem.ImageSource;
                button.SetBinding(CustomButton.ImageSourceProperty, nameof(toolbarItem.ImageSource));
            }

            this.availableToolbarItemButtonIndex++;

            return button;
        }

        /// <summary>
        /// Attaches to the current context. It is paired with
        /// UnSubscribeBindingContextPropertyChangedEvent, which detaches from LastBindingContext
        /// instead.
        /// </summary>
        private void SubscribeBindingContextPropertyChangedEvent()
        {
            if (this.BindingContext is INotifyPropertyChanged notifyPropertyChanged)
            {
                notifyPropertyChanged.PropertyChanged += this.OnBindingContextPropertyChanged;
            }
        }

        private void UnSubscribeBindingContextPropertyChangedEvent()
        {
            if (this.LastBindingContext is INotifyPropertyChanged notifyPropertyChanged)
            {
                notifyPropertyChanged.PropertyChanged -= this.OnBindingContextPropertyChanged;
            }
        }

        /// <summary>
        /// Each item is watched for property changes and for its command's CanExecuteChanged. A
        /// null sequence does nothing.
        /// </summary>
        private void SubscribeToolbarItemPropertyChangeEvents(IEnumerable<CustomToolbarItem>? toolbarItems)
        {
            foreach (var toolbarItem in toolbarItems ?? Enumerable.Empty<CustomToolbarItem>())
            {
                toolbarItem.PropertyChanging += this.OnToolbarItemPropertyChanging;
                toolbarItem.PropertyChanged += this.OnToolbarItemPropertyChanged;
                this.SubscribeToolbarItemCommandCanExecuteChanged(toolbarItem.Command);
            }
        }

        private void UnSubscribeToolbarItemPropertyChangeEvents(IEnumerable<CustomToolbarItem>? toolbarItems)
        {
            foreach (var toolbarItem in toolbarItems ?? Enumerable.Empty<CustomToolbarItem>())
            {
                toolbarItem.PropertyChanging -= this.OnToolbarItemPropertyChanging;
                toolbarItem.PropertyChanged -= this.OnToolbarItemPropertyChanged;
                this.UnSubscribeToolbarItemCommandCanExecuteChanged(toolbarItem.Command);
            }
        }

        private void SubscribeToolbarItemCommandCanExecuteChanged(ICustomCommand? command)
        {
            if (command != null)
            {
                command.CanExecuteChanged += this.OnToolbarItemCommandCanExecuteChanged;
            }
        }

        private void UnSubscribeToolbarItemCommandCanExecuteChanged(ICustomCommand? command)
        {
            if (command != null)
            {
                command.CanExecuteChanged -= this.OnToolbarItemCommandCanExecuteChanged;
            }
        }

        /// <summary>
        /// A command becoming runnable or not changes which items pass the filter in
        /// UpdateToolbarItems, so the bar is rebuilt.
        /// </summary>
        private void OnToolbarItemCommandCanExecuteChanged(object? sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Only Title and Subtitle changes on the context refresh the labels; other property
        /// changes are ignored.
        /// </summary>
        private void OnBindingContextPropertyChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                // @formatter:off
                case nameof(IPageHeader.Title):
                case nameof(IPageHeader.Subtitle):
                    // @formatter:on
                    this.UpdateTitleAndSubTitle();
                    break;
            }
        }

        /// <summary>
        /// PropertyChanging fires while the item still holds its old Command, so this detaches from
        /// the old command. OnToolbarItemPropertyChanged then attaches to the new one.
        /// </summary>
        private void OnToolbarItemPropertyChanging(object? sender, Xamarin.Forms.PropertyChangingEventArgs changingEventArgs)
        {
            switch (changingEventArgs.PropertyName)
            {
                // @formatter:off
                case nameof(CustomToolbarItem.Command):
                    // @formatter:on
                    this.UnSubscribeToolbarItemCommandCanExecuteChanged((sender as CustomToolbarItem)?.Command);
                    break;
            }
        }

        /// <summary>
        /// Any change that affects an item's filtering, order, placement or look triggers Refresh.
        /// A Command change also moves the CanExecuteChanged subscription to the new command.
        /// </summary>
        private void OnToolbarItemPropertyChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var update = false;

            switch (propertyChangedEventArgs.PropertyName)
            {
                // @formatter:off
                case nameof(CustomToolbarItem.Command):
                case nameof(CustomToolbarItem.CommandParameter):
                case nameof(CustomToolbarItem.ImageSource):
                case nameof(CustomToolbarItem.IsVisible):
                case nameof(CustomToolbarItem.Order):
                case nameof(CustomToolbarItem.Position):
                case nameof(CustomToolbarItem.Priority):
                case nameof(CustomToolbarItem.HideBackButton):
                case nameof(CustomToolbarItem.Text):
                    // @formatter:on
                    update = true;

                    if (sender is CustomToolbarItem toolbarItem)
                    {
                        if (propertyChangedEventArgs.PropertyName == nameof(CustomToolbarItem.Command))
                        {
                            this.SubscribeToolbarItemCommandCanExecuteChanged(toolbarItem.Command);
                        }
                    }

                    break;
            }

            if (update)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Keeps event subscriptions in step with the collection's contents, then rebuilds. Actions
        /// not listed here, such as Move, keep the same items, so they only cause a rebuild.
        /// </summary>
        private void OnToolbarItemCollectionChanged(object? sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            var oldItems = notifyCollectionChangedEventArgs.OldItems?.Cast<CustomToolbarItem>();
            var newItems = notifyCollectionChangedEventArgs.NewItems?.Cast<CustomToolbarItem>();

            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.SubscribeToolbarItemPropertyChangeEvents(newItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.UnSubscribeToolbarItemPropertyChangeEvents(oldItems);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    this.UnSubscribeToolbarItemPropertyChangeEvents(oldItems);
                    this.SubscribeToolbarItemPropertyChangeEvents(newItems);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.UnSubscribeToolbarItemPropertyChangeEvents(oldItems);
                    break;
            }

            this.UpdateToolbarItems(this.updateCancellationTokenHelper.Token);
        }

        /// <summary>
        /// The labels are filled only when the context implements IPageHeader. A blank or
        /// whitespace text hides its label, and so does IsTitleVisible or IsSubtitleVisible being
        /// false. A null text becomes an empty string.
        /// </summary>
        private void UpdateTitleAndSubTitle()
        {
            if (this.BindingContext is IPageHeader pageHeader)
            {
                this.Title.Text = pageHeader.Title ?? string.Empty;
                this.Title.IsVisible = !string.IsNullOrWhiteSpace(pageHeader.Title) && this.IsTitleVisible;
                this.Subtitle.Text = pageHeader.Subtitle ?? string.Empty;
                this.Subtitle.IsVisible = !string.IsNullOrWhiteSpace(pageHeader.Subtitle) && this.IsSubtitleVisible;

                this.AdjustFontSize();
            }
        }

        /// <summary>
        /// Queued on the main thread. The title uses the smaller MediumSmall size when a subtitle
        /// is visible. Example with the fallback 14 for every size: landscape with a subtitle gives
        /// a title size of 12 and a subtitle size of 11.
        /// </summary>
        private void AdjustFontSize()
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                var baseSize = this.Subtitle.IsVisible ? FontSizeMediumSmall : FontSizeMedium;
                var subtitleSize = FontSizeMicro;

                if (PageService.IsLandscape)
                {
                    baseSize -= 2;
                    subtitleSize -= 3;
                }

                this.Title.FontSize = baseSize;
                this.Subtitle.FontSize = subtitleSize;

                // Runs here because the centering in UpdateLayout depends on the current stack
                // widths and visibility.
                this.UpdateLayout();
            });
        }

        /// <summary>
        /// Queued on the main thread. By the time it runs, the token may be cancelled, or the view
        /// may have no Parent or no context, and in any of these cases nothing is built.
        /// </summary>
        private void UpdateToolbarItems(CancellationToken token)
        {
            DeviceEx.InvokeOnMainThreadAsync(() =>
            {
                if (token.IsCancellationRequested || this.Parent == null || this.BindingContext == null)
                {
                    return;
                }

                this.log.Trace($"++{nameof(this.UpdateToolbarItems)}: Instance: {this.GetHashCode()}");

                if (this.IsMultiPageOnly)
                {
                    RefreshAllNecessaryCustomTitleViews(this.Parent);
                }
                else
                {
                    // Starts from empty stacks and resets the pool indexes, so this build reuses
                    // buttons from index zero.
                    this.Clear();

                    var toolbarItems = GetAllNecessaryToolbarItems(this.Parent);

                    if (toolbarItems != null)
                    {
                        // An item is shown when it is visible and has a command that can run now,
                        // or a CustomCommand that is still busy, so a running command keeps its
                        // button. Sorting is by ascending Priority, so lower numbers come first
                        // within each stack and in the secondary list.
                        foreach (var toolbarItem in toolbarItems
                                     .Where(t => t.IsVisible && t.Command != null && (t.Command.CanExecute(t.CommandParameter) || (t.Command as CustomCommand)?.IsBusy == true))
                                     .OrderBy(t => t.Priority))
                        {
                            switch (toolbarItem.Order)
                            {
                                // @formatter:off
                                case ToolbarItemOrder.Default:
                                case ToolbarItemOrder.Primary:
                                    // @formatter:on
                                    this.CreatePrimaryToolbarItem(toolbarItem);
                                    break;

                                case ToolbarItemOrder.Secondary:
                                    this.AddSecondaryToolbarItem(toolbarItem);
                                    break;
                            }
                        }
                    }

                    // The overflow button is added after all other items, so it is the last button
                    // in whichever stack its Position selects.
                    if (!this.PrimariesOnly && this.SecondaryToolbarItems.Any())
                    {
                        this.CreatePrimaryToolbarItem(this.SecondaryToolbarItem);
                    }

                    // Empty stacks are hidden so they take no space in the grid.
                    this.LeftToolbarItems.IsVisible = this.LeftToolbarItems.Children.Any();
                    this.MiddleToolbarItems.IsVisible = this.MiddleToolbarItems.Children.Any();
                    this.RightToolbarItems.IsVisible = this.RightToolbarItems.Children.Any();

                    // The Parent is the page hosting this title view; its back button is hidden
                    // only when a left item asked for it during this build.
                    NavigationPage.SetHasBackButton(this.Parent as Page, !this.HideBackButton);

                    this.AdjustFontSize();
                }

                this.log.Trace($"--{nameof(this.UpdateToolbarItems)}: Instance: {this.GetHashCode()}");
            });
        }

        private void Clear()
        {
            this.LeftToolbarItems.Children.Clear();
            this.MiddleToolbarItems.Children.Clear();
            this.RightToolbarItems.Children.Clear();
            this.SecondaryToolbarItems.Clear();
            this.HideBackButton = false;
            this.availableToolbarItemButtonIndex = 0;
            this.availableActionSheetItemIndex = 0;
        }

        /// <summary>
        /// Places a button by Position: Left and Middle align to the start of their stack, Default
        /// and Right to the end. Only left items can hide the back button. A null button means a
        /// null item, and nothing is placed.
        /// </summary>
        private void CreatePrimaryToolbarItem(CustomToolbarItem toolbarItem)
        {
            var toolbarItemButton = this.GetOrCreateToolbarItemButton(toolbarItem);

            if (toolbarItemButton == null)
            {
                return;
            }

            switch (toolbarItem.Position)
            {
                case ToolbarItemPosition.Left:
                    toolbarItemButton.HorizontalOptions = LayoutOptions.Start;
                    this.LeftToolbarItems.Children.Add(toolbarItemButton);
                    this.HideBackButton |= toolbarItem.HideBackButton;
                    break;
                case ToolbarItemPosition.Middle:
                    toolbarItemButton.HorizontalOptions = LayoutOptions.Start;
                    this.MiddleToolbarItems.Children.Add(toolbarItemButton);
                    break;

                // @formatter:off
                case ToolbarItemPosition.Default:
                case ToolbarItemPosition.Right:
                    toolbarItemButton.HorizontalOptions = LayoutOptions.End;
                    this.RightToolbarItems.Children.Add(toolbarItemButton);
                    break;
                    // @formatter:on
            }
        }

        /// <summary>
        /// The lambdas capture toolbarItem, so a reused entry is rebound to the current item
        /// through Update. The always-true predicate leaves every entry selectable.
        /// </summary>
        private void AddSecondaryToolbarItem(CustomToolbarItem? toolbarItem)
        {
            if (toolbarItem == null)
            {
                return;
            }

            this.log.Debug($"Add secondary toolbar item: {toolbarItem.Text} Instance: {this.GetHashCode()}");

            ActionSheetItem<CustomTitleView> actionSheetItem;

            if (this.availableActionSheetItemIndex >= this.availableActionSheetItems.Count)
            {
                actionSheetItem = new ActionSheetItem<CustomTitleView>(toolbarItem.Text, _ => true, _ => toolbarItem.Command?.Execute(toolbarItem.CommandParameter));
                this.availableActionSheetItems.Add(actionSheetItem);
            }
            else
            {
                actionSheetItem = this.availableActionSheetItems[this.availableActionSheetItemIndex];
                actionSheetItem.Update(toolbarItem.Text, _ => true, _ => toolbarItem.Command?.Execute(toolbarItem.CommandParameter));
            }

            this.SecondaryToolbarItems.Add(actionSheetItem);
            this.availableActionSheetItemIndex++;
        }

        /// <summary>
        /// On iOS, when there is no page to go back to, the title block is centered. In that case
        /// MiddleSection gets a margin equal to the width difference of the left and right stacks,
        /// to balance the two. Example: left 40 and right 100 give a left margin of 60, and left
        /// 100 and right 40 give a right margin of 60. All other cases align to the start with no
        /// margin.
        /// </summary>
        private void UpdateLayout()
        {
            if (Device.RuntimePlatform == Device.iOS
                && !this.CanNavigateBack())
            {
                // middle section
                this.MiddleSection.HorizontalOptions = LayoutOptions.CenterAndExpand;

                // box containing title and subtitle
                this.TitleSubtitleWrapper.HorizontalOptions = LayoutOptions.CenterAndExpand;
                this.Title.HorizontalOptions = LayoutOptions.CenterAndExpand;
                this.Subtitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            }
            else
            {
                // middle section
                this.MiddleSection.HorizontalOptions = LayoutOptions.StartAndExpand;

                // box containing title and subtitle
                this.TitleSubtitleWrapper.HorizontalOptions = LayoutOptions.StartAndExpand;
                this.Title.HorizontalOptions = LayoutOptions.Start;
                this.Subtitle.HorizontalOptions = LayoutOptions.Start;
            }

            if (this.MiddleSection.HorizontalOptions.Alignment == LayoutOptions.CenterAndExpand.Alignment)
            {
                // Width is negative before the first layout pass, so it is clamped to 0, and a
                // hidden stack counts as 0.
                var left = this.LeftToolbarItems.IsVisible ? Math.Max(0, this.LeftToolbarItems.Width) : 0;
                var right = this.RightToolbarItems.IsVisible ? Math.Max(0, this.RightToolbarItems.Width) : 0;
                var diff = Math.Abs(left - right);

                if (left < right)
                {
                    this.MiddleSection.Margin = new Thickness(diff, 0, 0, 0);
                }
                else if (left > right)
                {
                    this.MiddleSection.Margin = new Thickness(0, 0, diff, 0);
                }
                else
                {
                    this.MiddleSection.Margin = new Thickness(0);
                }
            }
            else
            {
                this.MiddleSection.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Shows the secondary entries, labelled by Caption, through the navigation service. If the
        /// scope or the service is unavailable, nothing is shown. The chosen entry's action
        /// receives this view, and a null result does nothing.
        /// </summary>
        private async Task OpenSecondaryToolbarItems()
        {
            var dialogTask = SoloDependencyProvider.Scope?.Resolve<INavigationService>()?.DisplaySingleChoiceDialogAsync(string.Empty, this.SecondaryToolbarItems, true, a => a.Caption);

            if (dialogTask != null)
            {
                var item = await dialogTask;
                item?.Action(this);
            }
        }

        /// <summary>
        /// Calls the ancestor NavigationPage's non-public OnBackButtonPressed by reflection on its
        /// runtime type. If there is no such ancestor or no such method, nothing happens.
        /// </summary>
        private void Back()
        {
            if (this.TryGetFirstAncestorNavigationPage() is NavigationPage navigationPage)
            {
                var backButtonMethodInfo = navigationPage.GetType().GetMethod(
                    "OnBackButtonPressed",
                    BindingFlags.NonPublic | BindingFlags.Instance);

                backButtonMethodInfo?.Invoke(navigationPage, null);
            }
        }

        /// <summary>
        /// Going back is possible when the stack holds more than one page and this view's page is
        /// not the root.
        /// </summary>
        private bool CanNavigateBack()
        {
            return this.Navigation.NavigationStack.Count > 1 && this.Navigation.NavigationStack[0] != this.Parent;
        }

        /// <summary>
        /// Walks Parent links upward from the immediate parent and returns null when none of them
        /// is a NavigationPage.
        /// </summary>
        private NavigationPage? TryGetFirstAncestorNavigationPage()
        {
            var crawlUp = this.Parent;

            while (crawlUp != null)
            {
                if (crawlUp is NavigationPage)
                {
                    break;
                }

                crawlUp = crawlUp.Parent;
            }

            return crawlUp as NavigationPage;
        }
    }
}
