using Autofac;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Enums;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    /// <summary>
    /// Contains two checklist items.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemSegmentGroupView : StackLayout, IWrappingView<IChecklistItemSegmentViewModel>
    {
        /// <summary>
        /// Dependency Service to handle device orientation change.
        /// </summary>
        private IDeviceOrientation deviceOrientationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistItemSegmentGroupView" /> class.
        /// </summary>
        public ChecklistItemSegmentGroupView()
        {
            // Builds the XAML tree, so LeftSide, RightSide and SegmentsWrapper can be used only
            // after this call.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the current view component ChecklistItemSegmentView.
        /// </summary>
        public StackLayout CurrentWrapper
        {
            get
            {
                // The segment position decides which side shows the item; Undefined and any
                // unlisted value yield null.
                switch (this.CurrentChecklistItemSegmentViewModel.ChecklistSegmentPosition)
                {
                    case Contracts.Enums.ChecklistSegmentPosition.Left:
                        return this.LeftSide;
                    case Contracts.Enums.ChecklistSegmentPosition.Right:
                        return this.RightSide;
                    case Contracts.Enums.ChecklistSegmentPosition.Undefined:
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="IDeviceOrientation" />Dependency Service instance for working with the current device orientation.
        /// </summary>
        private IDeviceOrientation DeviceOrientationService => this.deviceOrientationService ?? (this.deviceOrientationService = SoloDependencyProvider.Scope?.Resolve<IDeviceOrientation>());

        /// <summary>
        /// Gets or sets the current <seealso cref="IChecklistItemSegmentViewModel" />.
        /// </summary>
        private IChecklistItemSegmentViewModel CurrentChecklistItemSegmentViewModel { get; set; }

        /// <inheritdoc/>
        public void Wrap(IChecklistItemViewModel viewModel)
        {
            // Each call binds only one side, so a full pair takes one Left and one Right view
            // model passed in turn.
            this.CurrentChecklistItemSegmentViewModel = viewModel as IChecklistItemSegmentViewModel;
            this.CurrentWrapper.BindingContext = viewModel;
        }

        /// <summary>
        /// Override the OnSizeAllocated method to handle device orinetation changes.
        /// In landscape orientation or on devices other than phones each segment gets half of the available width.
        /// </summary>
        /// <param name="width">Available width.</param>
        /// <param name="height">Available height.</param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            var segmentWidth = width;

            // This runs on every size allocation, so a rotation or resize re-applies the layout;
            // any non-phone idiom always gets the split width.
            if (this.DeviceOrientationService.CurrentOrientation == Utils.Enums.Orientation.Landscape
                || this.DeviceOrientationService.CurrentOrientation == Utils.Enums.Orientation.LandscapeFlipped
                || Device.Idiom != TargetIdiom.Phone)
            {
                // For example, an allocated width of 800 gives each side a WidthRequest of 400.
                segmentWidth /= 2;
                this.SegmentsWrapper.Direction = FlexDirection.Row;
                this.LeftSide.Padding = new Thickness(0, 0, 2, 0);
                this.RightSide.Padding = new Thickness(2, 0, 0, 0);
            }
            else
            {
                this.SegmentsWrapper.Direction = FlexDirection.Column;
                this.LeftSide.Padding = new Thickness(0, 0, 0, 3);
                this.RightSide.Padding = new Thickness(0, 3, 0, 0);
            }

            // Both sides always get the same width request.
            this.LeftSide.WidthRequest = segmentWidth;
            this.RightSide.WidthRequest = segmentWidth;
        }
    }
}
