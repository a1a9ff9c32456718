using System.Threading.Tasks;
using System.Windows.Input;

using Pelbevio.InTouch.XForms.Contracts.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    /// <summary>
    /// Defines the <see cref="TourView" />
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TourView : ContentView
    {
        /// <summary>
        /// Defines the BehaviorTrigger
        /// </summary>
        public static readonly BindableProperty BehaviorTriggerProperty = BindableProperty.Create(
            nameof(BehaviorTrigger),
            typeof(object),
            typeof(TourView),
            propertyChanged: BehaviorTriggerPropertyChanged);

        /// <summary>
        /// Defines the ScrollToYStopListCommandProperty
        /// </summary>
        public static readonly BindableProperty ScrollToYStopListCommandProperty = BindableProperty.Create(
            nameof(ScrollToYStopListCommand),
            typeof(ICommand),
            typeof(TourView),
            defaultBindingMode: BindingMode.OneWayToSource);

        /// <summary>
        /// This holds only 0 or 1. It is set to 1 when a run starts and reset to 0 by
        /// ResetCounterAsync.
        /// </summary>
        private int refreshesThisSecond;

        /// <summary>
        /// Initializes a new instance of the <see cref="TourView"/> class.
        /// </summary>
        public TourView()
        {
            this.InitializeComponent();
            // The command is set from here, and the binding mode is OneWayToSource, so a bound
            // view model gets this command and cannot replace it. The scroll is not animated, and
            // its returned task is not awaited.
            this.ScrollToYStopListCommand = new Command<double>((yPosition) =>
            {
                MainScrollView.ScrollToAsync(0, yPosition, false);
            });
        }

        /// <summary>
        /// Gets or sets the BehaviorTrigger
        ///  A call to OnBehaviorTrigger() is forced every time this property is changed.
        /// </summary>
        public object BehaviorTrigger
        {
            get { return this.GetValue(BehaviorTriggerProperty); }
            set { this.SetValue(BehaviorTriggerProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ScrollToYStopListCommand
        /// </summary>
        public ICommand ScrollToYStopListCommand
        {
            get { return (ICommand)this.GetValue(ScrollToYStopListCommandProperty); }
            set { this.SetValue(ScrollToYStopListCommandProperty, value); }
        }

        /// <summary>
        /// The BehaviorTriggerPropertyChanged
        /// </summary>
        /// <param name="bindable">The <see cref="BindableObject"/></param>
        /// <param name="oldValue">The <see cref="object"/></param>
        /// <param name="newValue">The <see cref="object"/></param>
        private static void BehaviorTriggerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TourView)bindable).OnBehaviorTrigger();
        }

        /// <summary>
        /// The OnBehaviorTrigger
        /// </summary>
        private async void OnBehaviorTrigger()
        {
            // Only one run per 250 ms window is allowed. A change that arrives while the counter
            // is nonzero is dropped, not queued, so its scroll bar update never happens.
            if (refreshesThisSecond != 0)
                return; // !WORKAROUND: Avoid that the Page Controls come into a loop of OnBehaviourTrigger() and DeepCopy().

            ++refreshesThisSecond;
            // Not awaited, so the window starts now. After 250 ms the counter returns to zero,
            // even if the check below is still pending.
            _ = ResetCounterAsync();

            // The short delay lets layout update ContentSize and Height before they are compared.
            // Without it the check would use the previous layout.
            await Task.Delay(10);

            // Avoids fast rendering of lists without scrollbar
            bool isScrollable = ScrollView.ContentSize.Height > ScrollView.Height;
            // Bars are hidden unless content is taller than the viewport. A taller or wider layout
            // makes both bars default, so horizontal visibility also follows the vertical
            // overflow.
            ScrollView.HorizontalScrollBarVisibility = isScrollable ? ScrollBarVisibility.Default : ScrollBarVisibility.Never;
            ScrollView.VerticalScrollBarVisibility = isScrollable ? ScrollBarVisibility.Default : ScrollBarVisibility.Never;
        }

        /// <summary>
        /// The ResetCounterAsync
        /// </summary>
        private async Task ResetCounterAsync()
        {
            await Task.Delay(250); // return rendering to a normal state

            // !WORKAROUND
            refreshesThisSecond = 0;
        }
    }
}
