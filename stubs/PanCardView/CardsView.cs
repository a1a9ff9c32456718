// Stand-in for PanCardView (CardsView; not served here): a carousel whose bindable properties the app
// sets. With no renderer and no swiping, it shows the view of the selected item as its first child.
using System.Collections;
using System.Collections.Specialized;
using PanCardView.EventArgs;
using Xamarin.Forms;

namespace PanCardView
{
    public delegate void CardsViewUserInteractedHandler(CardsView view, UserInteractedEventArgs args);

    public class CardsView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CardsView)b).ShowSelected());
        /// <summary>
        /// IsCyclical and the swipe, pan, auto-navigation and threshold settings below are only
        /// stored; nothing in this stub reads them. In PanCardView they steer swiping, wrap-around
        /// and the card animations, so setting them here changes no behaviour.
        /// </summary>
        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false);
        public static readonly BindableProperty IsViewReusingEnabledProperty = BindableProperty.Create(nameof(IsViewReusingEnabled), typeof(bool), typeof(CardsView), true);
        public static readonly BindableProperty IsAutoInteractionRunningProperty = BindableProperty.Create(nameof(IsAutoInteractionRunning), typeof(bool), typeof(CardsView), false);
        public static readonly BindableProperty IsAutoNavigatingAnimationEnabledProperty = BindableProperty.Create(nameof(IsAutoNavigatingAnimationEnabled), typeof(bool), typeof(CardsView), true);
        public static readonly BindableProperty IsVerticalSwipeEnabledProperty = BindableProperty.Create(nameof(IsVerticalSwipeEnabled), typeof(bool), typeof(CardsView), true);
        public static readonly BindableProperty IsPanInteractionEnabledProperty = BindableProperty.Create(nameof(IsPanInteractionEnabled), typeof(bool), typeof(CardsView), true);
        public static readonly BindableProperty IsPanSwipeEnabledProperty = BindableProperty.Create(nameof(IsPanSwipeEnabled), typeof(bool), typeof(CardsView), true);
        public static readonly BindableProperty IsUserInteractionEnabledProperty = BindableProperty.Create(nameof(IsUserInteractionEnabled), typeof(bool), typeof(CardsView), true);
        public static readonly BindableProperty SwipeThresholdDistanceProperty = BindableProperty.Create(nameof(SwipeThresholdDistance), typeof(double), typeof(CardsView), 100d);
        public static readonly BindableProperty VerticalSwipeThresholdDistanceProperty = BindableProperty.Create(nameof(VerticalSwipeThresholdDistance), typeof(double), typeof(CardsView), 30d);
        public static readonly BindableProperty MoveThresholdDistanceProperty = BindableProperty.Create(nameof(MoveThresholdDistance), typeof(double), typeof(CardsView), 3d);

        private View currentView;

        public event CardsViewUserInteractedHandler UserInteracted;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        public bool IsCyclical { get => (bool)GetValue(IsCyclicalProperty); set => SetValue(IsCyclicalProperty, value); }

        public bool IsViewReusingEnabled { get => (bool)GetValue(IsViewReusingEnabledProperty); set => SetValue(IsViewReusingEnabledProperty, value); }

        public bool IsAutoInteractionRunning { get => (bool)GetValue(IsAutoInteractionRunningProperty); set => SetValue(IsAutoInteractionRunningProperty, value); }

        public bool IsAutoNavigatingAnimationEnabled { get => (bool)GetValue(IsAutoNavigatingAnimationEnabledProperty); set => SetValue(IsAutoNavigatingAnimationEnabledProperty, value); }

        public bool IsVerticalSwipeEnabled { get => (bool)GetValue(IsVerticalSwipeEnabledProperty); set => SetValue(IsVerticalSwipeEnabledProperty, value); }

        public bool IsPanInteractionEnabled { get => (bool)GetValue(IsPanInteractionEnabledProperty); set => SetValue(IsPanInteractionEnabledProperty, value); }

        public bool IsPanSwipeEnabled { get => (bool)GetValue(IsPanSwipeEnabledProperty); set => SetValue(IsPanSwipeEnabledProperty, value); }

        public bool IsUserInteractionEnabled { get => (bool)GetValue(IsUserInteractionEnabledProperty); set => SetValue(IsUserInteractionEnabledProperty, value); }

        public double SwipeThresholdDistance { get => (double)GetValue(SwipeThresholdDistanceProperty); set => SetValue(SwipeThresholdDistanceProperty, value); }

        public double VerticalSwipeThresholdDistance { get => (double)GetValue(VerticalSwipeThresholdDistanceProperty); set => SetValue(VerticalSwipeThresholdDistanceProperty, value); }

        public double MoveThresholdDistance { get => (double)GetValue(MoveThresholdDistanceProperty); set => SetValue(MoveThresholdDistanceProperty, value); }

        /// <summary>Raised by a user's swipe (here: by whoever acts as the user).</summary>
        public void OnUserInteracted(UserInteractedEventArgs args) => UserInteracted?.Invoke(this, args);

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CardsView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= view.OnItemsChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += view.OnItemsChanged;
            }

            view.ShowSelected();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowSelected();

        private void ShowSelected()
        {
            object item = null;
            var index = 0;
            foreach (var i in ItemsSource ?? new object[0])
            {
                if (index++ == SelectedIndex)
                {
                    item = i;
                    break;
                }
            }

            if (currentView != null && (item == null || currentView.BindingContext != item))
            {
                Children.Remove(currentView);
                currentView = null;
            }

            if (currentView == null && item != null && ItemTemplate != null)
            {
                currentView = (View)(ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate).CreateContent();
                currentView.BindingContext = item;
                Children.Insert(0, currentView);
            }
        }
    }

    /// <summary>
    /// In this stub CarouselView adds nothing to CardsView, whereas PanCardView's CarouselView
    /// brings its own carousel-style swipe animations.
    /// </summary>
    public class CarouselView : CardsView
    {
    }
}

namespace PanCardView.Enums
{
    public enum UserInteractionStatus
    {
        Started,
        Running,
        Ending,
        Ended,
    }
}

namespace PanCardView.EventArgs
{
    using PanCardView.Enums;

    public class UserInteractedEventArgs : System.EventArgs
    {
        public UserInteractedEventArgs(int index, double diff, UserInteractionStatus status)
        {
            Index = index;
            Diff = diff;
            Status = status;
        }

        public int Index { get; }

        public double Diff { get; }

        public UserInteractionStatus Status { get; }
    }
}

namespace PanCardView.Controls
{
    /// <summary>
    /// This stub draws no indicators: the styles and fade duration are only stored. PanCardView's
    /// IndicatorsControl shows one indicator for each item of the cards view it is attached to.
    /// </summary>
    public class IndicatorsControl : StackLayout
    {
        public static readonly BindableProperty ToFadeDurationProperty = BindableProperty.Create(nameof(ToFadeDuration), typeof(int), typeof(IndicatorsControl), 0);
        public static readonly BindableProperty SelectedIndicatorStyleProperty = BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));
        public static readonly BindableProperty UnselectedIndicatorStyleProperty = BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));

        public int ToFadeDuration { get => (int)GetValue(ToFadeDurationProperty); set => SetValue(ToFadeDurationProperty, value); }

        public Style SelectedIndicatorStyle { get => (Style)GetValue(SelectedIndicatorStyleProperty); set => SetValue(SelectedIndicatorStyleProperty, value); }

        public Style UnselectedIndicatorStyle { get => (Style)GetValue(UnselectedIndicatorStyleProperty); set => SetValue(UnselectedIndicatorStyleProperty, value); }
    }
}

namespace PanCardView.Extensions
{
    public static class CollectionExtensions
    {
        public static int FindIndex(this IEnumerable collection, object value)
        {
            var index = 0;
            foreach (var item in collection)
            {
                if (Equals(item, value))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }
}
