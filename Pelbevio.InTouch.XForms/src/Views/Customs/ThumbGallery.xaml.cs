/*
 * Arranges the grid's children as a wrapping gallery of thumbnails, filling each row from left to
 * right before starting the next. Adding or removing a child, or a size allocation with a positive
 * dimension, calls Update. Update works out a column count from the available width and
 * ThumbWidthRequest. It rebuilds the column definitions and child positions only when the child
 * count, column count or column unit type differs from the last pass. Tapping a thumb hands the
 * bound Thumbs collection to that attachment's tap command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThumbGallery : Grid
    {
        /// <summary>
        /// These three fields hold the child count, column count and column unit from the last
        /// rebuild, so Update can skip work when none of them has changed.
        /// </summary>
        int lastChildCount;
        int columnCount;
        GridUnitType gridUnitType = GridUnitType.Star;

        #region Properties
        /// <summary>
        /// List of thumbs
        /// </summary>
        public static readonly BindableProperty ThumbsProperty =
            BindableProperty.Create(nameof(Thumbs), typeof(IEnumerable<IAttachmentViewModel>), typeof(ThumbGallery), null, BindingMode.OneWay);

        public IEnumerable<IAttachmentViewModel> Thumbs
        {
            get { return (IEnumerable<IAttachmentViewModel>)GetValue(ThumbsProperty); }
            set { SetValue(ThumbsProperty, value); }
        }

        /// <summary>
        /// Requested height of a thumb
        /// </summary>
        public static readonly BindableProperty ThumbHeightRequestProperty =
            BindableProperty.Create(nameof(ThumbHeightRequest), typeof(double), typeof(ThumbGallery), 75.0, BindingMode.OneWay);

        public double ThumbHeightRequest
        {
            get { return (double)GetValue(ThumbHeightRequestProperty); }
            set { SetValue(ThumbHeightRequestProperty, value); }
        }

        /// <summary>
        /// Requested width of a thumb
        /// </summary>
        public static readonly BindableProperty ThumbWidthRequestProperty =
            BindableProperty.Create(nameof(ThumbWidthRequest), typeof(double), typeof(ThumbGallery), 75.0, BindingMode.OneWay);

        public double ThumbWidthRequest
        {
            get { return (double)GetValue(ThumbWidthRequestProperty); }
            set { SetValue(ThumbWidthRequestProperty, value); }
        }

        /// <summary>
        /// Whether the sync state of a thumb is shown
        /// </summary>
        public static readonly BindableProperty ShowSyncProperty =
            BindableProperty.Create(nameof(ShowSync), typeof(bool), typeof(ThumbGallery), null, BindingMode.OneWay);

        public bool ShowSync
        {
            get { return (bool)GetValue(ShowSyncProperty); }
            set { SetValue(ShowSyncProperty, value); }
        }
        #endregion
        
        /// <summary>
        /// Default constructor of a <see cref="ThumbGallery"/>
        /// </summary>
        public ThumbGallery()
        {
            InitializeComponent();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            Update();
        }
        
        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            Update();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Returns only when both dimensions are non-positive; a zero width with a positive
            // height still updates, and ColumnCount then relies on the parent's width or falls
            // back to one column.
            if (width <= 0 && height <= 0)
            {
                return;
            }

            Update();
        }

        private void Update()
        {
            var columns = ColumnCount();
            // ColumnCount never returns more columns than there are children, so Star is chosen
            // only when the thumbs wrap onto a second row and share the width equally; a single
            // row uses Auto columns sized to the thumbs.
            var currentGridUnitType = this.Children.Count > columns ? GridUnitType.Star : GridUnitType.Auto;

            if (LastChildCountCheck() && ColumnCountCheck(columns) && GridUnitTypeCheck(currentGridUnitType))
            {
                // none of the variables have changed
                return;
            }
            
            lastChildCount = this.Children.Count;
            this.columnCount = columns;
            this.gridUnitType = currentGridUnitType;
            
            // Replacing the whole collection drops any column definitions set elsewhere, such as
            // in XAML.
            this.ColumnDefinitions = CreateColumnDefinitionCollection(this.columnCount, new GridLength(1, this.gridUnitType));

            // Positions start at 1 because the column and row formulas in UpdateLocation assume
            // one-based numbering.
            int position = 1;
            foreach (var child in this.Children)
            {
                UpdateLocation(child, position, this.columnCount);
                position++;
            }

            UpdateVisibility();
        }

        private void UpdateLocation(Element child, int position, int columns)
        {
            // Also prevents division by zero, since ColumnCount returns 0 when there are no
            // children.
            if (position <= 0 || columns <= 0)
            {
                return;
            }

            // With 3 columns, position 4 gives column (4+2)%3 = 0 and row ceil(4/3)-1 = 1, while
            // position 3 gives column 5%3 = 2 and row 0.
            Grid.SetColumn(child, (position + (columns - 1)) % columns);
            Grid.SetRow(child, (int)Math.Ceiling((double)position / columns) - 1);
        }

        private void UpdateVisibility()
        {
            // An empty gallery hides itself; otherwise a forced layout applies the new rows and
            // columns.
            this.IsVisible = this.Children.Any();
            if (this.IsVisible)
            {
                this.ForceLayout();
            }
        }

        private int ColumnCount()
        {
            // Divides the larger of its own and the parent's width by the thumb width plus 5 units
            // of spacing, rounding down with a minimum of 1; for example, a width of 400 with
            // 75-wide thumbs gives 400/80 = 5 columns.
            var columns = Math.Max((int)(Math.Max(this.Width, this.Parent is View parent ? parent.Width : 0.0) / (ThumbWidthRequest + 5.0)), 1);
            // Capping the count at the number of children keeps a short row from leaving empty
            // columns; with no children the result is 0 and no column definitions are created.
            if (this.Children.Count < columns)
            {
                return this.Children.Count;
            }

            return columns;
        }

        private ColumnDefinitionCollection CreateColumnDefinitionCollection(int columns, GridLength gridLength)
        {
            var columnDefinitionCollection = new ColumnDefinitionCollection();
            for (int column = 0; column < columns; column++)
            {
                columnDefinitionCollection.Add(new ColumnDefinition() { Width = gridLength });
            }

            return columnDefinitionCollection;
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // The tapped view's binding context identifies which attachment was tapped.
            var attachment = (sender as BindableObject)?.BindingContext as IAttachmentViewModel;
            // Only a SmartObservableCollection is passed on; any other kind of Thumbs collection
            // makes the tap do nothing.
            var thumbs = Thumbs as SmartObservableCollection<IAttachmentViewModel>;

            if (attachment == null || thumbs == null)
            {
                return;
            }

            // The whole collection, not the tapped item, is the command parameter; the tapped item
            // is known because the command belongs to it.
            if (attachment.AttachmentTappedCommand?.CanExecute(thumbs) == true)
            {
                attachment.AttachmentTappedCommand.Execute(thumbs);
            }
        }

        private bool LastChildCountCheck() => lastChildCount == this.Children.Count;
        private bool ColumnCountCheck(int columns) => columnCount == columns;
        private bool GridUnitTypeCheck(GridUnitType gridUnitType) => this.gridUnitType == gridUnitType;
    }
}
