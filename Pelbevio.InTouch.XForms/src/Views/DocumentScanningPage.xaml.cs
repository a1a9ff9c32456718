using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Models;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Pelbevio.InTouch.XForms.Utils.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views.Customs;
using Pelbevio.InTouch.XForms.Views.Service;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace Pelbevio.InTouch.XForms.Views
{
    /// <summary>
    /// Document scanning page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentScanningPage : ContentPage
    {
        /// <summary>
        /// The current filter.
        /// </summary>
        private View currentFilter;

        /// <summary>
        /// The last loaded width.
        /// </summary>
        private double lastLoadedWidth;

        /// <summary>
        /// Is this batching?
        /// </summary>
        private bool isBatching;

        /// <summary>
        /// The touch location at the beginning.
        /// </summary>
        private Point start;

        /// <summary>
        /// The touch location at the end.
        /// </summary>
        private Point end;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentScanningPage"/> class.
        /// </summary>
        public DocumentScanningPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            this.InitializeComponent();

            PageService.Inject(
                this,
                updateOnAppearing: this.UpdateOnAppearing,
                updateOnDisappearing: this.UpdateOnDisappearing,
                updateOnBindingContextPropertyChanged: this.UpdateOnBindingContextPropertyChanged);

            this.CreateCommands();
            this.FilterItems.ItemTemplate = this.LoadDataTemplate();
        }

        #region Properties

        /// <summary>
        /// Gets the show filter command.
        /// </summary>
        /// <value>
        /// The show filter command.
        /// </value>
        public ICustomCommand<View> ShowFilterCommand { get; private set; }

        /// <summary>
        /// Gets the auto adjust command.
        /// </summary>
        /// <value>
        /// The auto adjust command.
        /// </value>
        public ICustomCommand AutoAdjustCommand { get; private set; }

        /// <summary>
        /// Gets the rotate command.
        /// </summary>
        /// <value>
        /// The rotate command.
        /// </value>
        public ICustomCommand RotateCommand { get; private set; }

        /// <summary>
        /// Gets the reset command.
        /// </summary>
        /// <value>
        /// The reset command.
        /// </value>
        public ICustomCommand ResetCommand { get; private set; }

        /// <summary>
        /// Gets the remove command.
        /// </summary>
        /// <value>
        /// The remove command.
        /// </value>
        public ICustomCommand RemoveCommand { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has only one page.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has only one page; otherwise, <c>false</c>.
        /// </value>
        public bool HasOnlyOnePage => (this.BindingContext as IDocumentScanningViewModel)?.Pages.Count <= 1;

        /// <summary>
        /// Gets the scanning.
        /// </summary>
        /// <value>
        /// The scanning.
        /// </value>
        private IDocumentScanning Scanning => (this.BindingContext as IDocumentScanningViewModel)?.Scanning;

        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        /// <value>
        /// The current page.
        /// </value>
        private IDocumentPage CurrentPage => (this.BindingContext as IDocumentScanningViewModel)?.CurrentPage;

        /// <summary>
        /// Gets or sets the bitmap.
        /// </summary>
        /// <value>
        /// The bitmap.
        /// </value>
        private SKBitmap Bitmap { get; set; }

        /// <summary>
        /// Gets or sets the origin.
        /// </summary>
        /// <value>
        /// The origin.
        /// </value>
        private SKRect Origin { get; set; }

        #endregion Properties

        /// <inheritdoc/>
        protected override bool OnBackButtonPressed()
        {
            // Returning true always consumes the back press. Navigation is left to the view
            // model's cancel command.
            if (this.BindingContext is not IDocumentScanningViewModel viewModel)
            {
                return true;
            }

            viewModel.CancelCommand.Execute(null);

            return true;
        }

        /// <summary>
        /// Fades.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="opacity">The opacity.</param>
        /// <returns>
        /// A Task.
        /// </returns>
        private static Task Fade(View view, double opacity)
        {
            return view.FadeTo(opacity);
        }

        /// <summary>
        /// Slides the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="translateX">The translate x.</param>
        /// <param name="translateY">The translate y.</param>
        /// <returns>
        /// A Task.
        /// </returns>
        private static Task Slide(View view, double translateX, double translateY)
        {
            return view.TranslateTo(translateX, translateY);
        }

        /// <summary>
        /// Creates the commands.
        /// </summary>
        private void CreateCommands()
        {
            this.ShowFilterCommand = new CustomCommand<View>(this.ShowFilterAsync);

            this.AutoAdjustCommand = new CustomCommand(() =>
            {
                this.SetFilters(PageFilter.AutoAdjustSettings);
            });

            this.RotateCommand = new CustomCommand(this.Rotate);

            this.ResetCommand = new CustomCommand(() =>
            {
                // Reset restores both the rotation and the filters. The filters go through
                // SetFilters, so the sliders and the page filter stay in step.
                this.CurrentPage.SetRotatation(0);
                this.SetFilters(PageFilter.DefaultSettings);
            });

            this.RemoveCommand = new CustomCommand(() =>
            {
                (this.BindingContext as IDocumentScanningViewModel)?.RemoveCommand?.Execute(null);
            });

            // The commands are created after InitializeComponent. Raising these notifications
            // makes bindings that already read null pick up the new commands.
            this.OnPropertyChanged(nameof(this.ShowFilterCommand));
            this.OnPropertyChanged(nameof(this.AutoAdjustCommand));
            this.OnPropertyChanged(nameof(this.RotateCommand));
            this.OnPropertyChanged(nameof(this.ResetCommand));
            this.OnPropertyChanged(nameof(this.RemoveCommand));
        }

        #region UpdateInitialization

        /// <summary>
        /// Updates the on disappearing.
        /// </summary>
        private void UpdateOnDisappearing()
        {
            this.ClearBitmap();
        }

        /// <summary>
        /// Updates the on appearing.
        /// </summary>
        private void UpdateOnAppearing()
        {
            this.LoadBitmap();
            this.DocumentCanvasView.InvalidateSurface();
        }

        /// <summary>
        /// Updates the on binding context property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private async void UpdateOnBindingContextPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IDocumentScanningViewModel.DocumentScanningState):
                    // Any state change reloads the bitmap only if needed and resyncs the sliders
                    // to the page's stored filter settings.
                    this.ForceUpdate();
                    if (this.BindingContext is IDocumentScanningViewModel viewModel && viewModel.DocumentScanningState == DocumentScanningState.Reset)
                    {
                        // On Reset, the general filter panel is shown again, and HasOnlyOnePage is
                        // re-announced because the page count may have changed.
                        await this.ShowFilterAsync(this.GeneralFilters);
                        this.OnPropertyChanged(nameof(this.HasOnlyOnePage));
                    }

                    break;
                case nameof(IDocumentScanningViewModel.Scanning):
                case nameof(IDocumentScanningViewModel.CurrentPage):
                    // A new scan or a new page always needs a new bitmap, even when the width is
                    // unchanged.
                    this.ForceUpdate(true);
                    break;
            }
        }

        /// <summary>
        /// Forces the update.
        /// </summary>
        /// <param name="force">Force the loading of the bitmap.</param>
        private void ForceUpdate(bool force = false)
        {
            this.LoadBitmap(force);
            // A null setting falls back to the default values inside SetFilters, so the sliders
            // never keep values from another page.
            this.SetFilters(this.CurrentPage?.PageFilter?.CurrentSettings);
        }

        /// <summary>
        /// Loads the bitmap.
        /// </summary>
        /// <param name="force">Force the loading.</param>
        /// <returns>Returns <c>true</c> if a bitmap was loded, otherweise <c>false</c>.</returns>
        private bool LoadBitmap(bool force = false)
        {
            // With no pages at all, any held bitmap is released so that paint has nothing stale to
            // draw.
            if (this.Scanning?.Pages?.Any() != true)
            {
                this.ClearBitmap();
                return false;
            }

            // A reload happens when forced, when no bitmap is held, or when the view width has
            // changed since the last load. The bitmap is sized to the canvas in pixels, so a
            // layout change needs a fresh copy.
            if (force || this.Bitmap == null || Math.Abs(this.lastLoadedWidth - this.DocumentCanvasView.Width) > double.Epsilon)
            {
                this.lastLoadedWidth = this.DocumentCanvasView.Width;
                // The old bitmap is disposed before it is replaced, so two native bitmaps are
                // never held at once.
                this.ClearBitmap();
                this.Bitmap = this.CurrentPage?.Bitmap?.GetBitmap((int)this.DocumentCanvasView.CanvasSize.Width, (int)this.DocumentCanvasView.CanvasSize.Height, SmartBitmap.DefaultOpaqueQuality);
                return this.Bitmap != null;
            }

            return false;
        }

        /// <summary>
        /// Clears the bitmap.
        /// </summary>
        private void ClearBitmap()
        {
            this.Bitmap.DisposeSafely();
            this.Bitmap = null;
        }

        #endregion UpdateInitialization

        #region Canvas

        /// <summary>
        /// Called when [canvas view paint surface].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SKPaintGLSurfaceEventArgs"/> instance containing the event data.</param>
        private void OnCanvasViewPaintSurface(object sender, SKPaintGLSurfaceEventArgs e)
        {
            if (this.isBatching || this.Scanning == null)
            {
                return;
            }

            var canvas = e.Surface.Canvas;
            var rect = canvas.LocalClipBounds;
            canvas.Clear();

            // A missing bitmap gets one load attempt here; a canvas of one pixel or less in either
            // direction is only cleared, because there is no room to lay out the page.
            if ((this.Bitmap == null && !this.LoadBitmap()) || rect.Size.Height <= 1 || rect.Size.Width <= 1)
            {
                return;
            }

            // Do not draw filters when not in the editing state.
            switch ((this.BindingContext as IDocumentScanningViewModel)?.DocumentScanningState)
            {
                // Each state draws differently. Initial shows the plain bitmap, Editing shows the
                // colour-filtered bitmap with the crop overlay, and Reset shows the finished page
                // preview.
                case DocumentScanningState.Initial:
                    // Draw the bitmap normaly.
                    canvas.DrawBitmap(this.Bitmap, rect, BitmapStretch.Uniform, BitmapAlignment.Center, BitmapAlignment.Center, null);
                    break;
                case DocumentScanningState.Editing:
                    using (var paint = new SKPaint())
                    {
                        paint.ColorFilter = this.CurrentPage.PageFilter.ColorFilter;
                        // The returned rectangle is where the bitmap actually lands inside rect.
                        // Both touch handling and the overlay map corners through it.
                        this.Origin = canvas.DrawBitmap(this.Bitmap, rect, BitmapStretch.Uniform, BitmapAlignment.Center, BitmapAlignment.Center, paint);
                    }

                    // Draw the overlay.
                    this.DrawOverlay(canvas, this.Origin, rect);
                    break;
                case DocumentScanningState.Reset:
                    // Draw the preview.
                    this.CurrentPage?.DrawPage(canvas, rect, this.Bitmap);
                    break;
            }
        }

        /// <summary>
        /// Draws the overlay.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="display">The display.</param>
        /// <param name="rect">The rect.</param>
        private void DrawOverlay(SKCanvas canvas, SKRect display, SKRect rect)
        {
            var edge = this.CurrentPage?.GetCorners(display)?.ToList() ?? new List<TouchPoint>();
            var points = this.CurrentPage?.GetTouchPoints(display)?.ToList() ?? new List<TouchPoint>();

            if (!edge.Any() || !points.Any())
            {
                return;
            }

            // Despite its name, this is the crop outline path. Corners are clamped into the
            // displayed image first, so the path never leaves the bitmap area.
            var paint = new SKPath();
            foreach (var item in edge)
            {
                item.Center = item.Center.Clamp(display);
                item.RefreshMasses();
                if (paint.IsEmpty)
                {
                    paint.MoveTo(item.Center);
                }
                else
                {
                    paint.LineTo(item.Center);
                }
            }

            using (var dim = new SKPaint { Color = Color.Black.ToSKColor().WithAlpha(90), IsAntialias = true, IsDither = true, FilterQuality = SKFilterQuality.High })
            {
                DocumentPage.DrawCrop(canvas, rect, paint, dim);
            }

            // Points that are not being dragged are drawn first, so the point under the finger is
            // drawn last and appears on top.
            foreach (var point in points.Where(t => !t.IsBeingDragged))
            {
                point.Center = point.Center.Clamp(display);
                point.Draw(canvas, display, this.Bitmap);
            }

            foreach (var point in points.Where(t => t.IsBeingDragged))
            {
                point.Center = point.Center.Clamp(display);
                point.Draw(canvas, display, this.Bitmap);
            }

            // Clamping may have moved corners during drawing, so the relative corners are saved
            // again to match what is shown.
            this.CurrentPage.UpdateRelativeCorners(display);
        }

        #endregion Canvas

        #region Slider

        /// <summary>
        /// Called when [slider value changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs"/> instance containing the event data.</param>
        private void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (this.isBatching)
            {
                return;
            }

            this.UpdatePageFilter();
            this.DocumentCanvasView.InvalidateSurface();
        }

        /// <summary>
        /// Updates the page filter.
        /// </summary>
        private void UpdatePageFilter()
        {
            if (this.CurrentPage?.PageFilter == null)
            {
                return;
            }

            // Values are read for every known filter name, so UpdateSettings always receives the
            // full set. Unknown names are given 0.
            var values = new List<(string filter, double value)>();
            foreach (var filter in PageFilter.Filters)
            {
                values.Add((filter, this.GetValueForFilter(filter)));
            }

            this.CurrentPage.PageFilter.UpdateSettings(values);
        }

        /// <summary>
        /// Gets the value for filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>Returns the value for the current sider.</returns>
        private double GetValueForFilter(string filter)
        {
            switch (filter)
            {
                case nameof(PageFilter.BrightnessFilter):
                    return this.BrightnessSlider.Value;

                case nameof(PageFilter.ContrastFilter):
                    return this.ContrastSlider.Value;

                case nameof(PageFilter.SaturationFilter):
                    return this.SaturationSlider.Value;

                case nameof(PageFilter.RedFilter):
                    return this.RedSlider.Value;

                case nameof(PageFilter.GreenFilter):
                    return this.GreenSlider.Value;

                case nameof(PageFilter.BlueFilter):
                    return this.BlueSlider.Value;

                case nameof(PageFilter.PaperFilter):
                    return this.PaperSlider.Value;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Sets the filters.
        /// </summary>
        /// <param name="settings">The settings.</param>
        private void SetFilters(IEnumerable<(string filter, double value)> settings)
        {
            if (settings == null)
            {
                settings = PageFilter.DefaultSettings;
            }

            this.SetValuesAsBatch(settings);
        }

        /// <summary>
        /// Sets the values as batch.
        /// </summary>
        /// <param name="values">The values.</param>
        private void SetValuesAsBatch(IEnumerable<(string filter, double value)> values)
        {
            // While this flag is set, slider ValueChanged events and paint requests return early.
            // Without it, each slider assignment would write a half-updated set of values back
            // into the page filter and repaint once per slider.
            this.isBatching = true;
            foreach (var tuple in values)
            {
                switch (tuple.filter)
                {
                    case nameof(PageFilter.BrightnessFilter):
                        this.BrightnessSlider.Value = tuple.value;
                        break;

                    case nameof(PageFilter.ContrastFilter):
                        this.ContrastSlider.Value = tuple.value;
                        break;

                    case nameof(PageFilter.SaturationFilter):
                        this.SaturationSlider.Value = tuple.value;
                        break;

                    case nameof(PageFilter.RedFilter):
                        this.RedSlider.Value = tuple.value;
                        break;

                    case nameof(PageFilter.GreenFilter):
                        this.GreenSlider.Value = tuple.value;
                        break;

                    case nameof(PageFilter.BlueFilter):
                        this.BlueSlider.Value = tuple.value;
                        break;

                    case nameof(PageFilter.PaperFilter):
                        this.PaperSlider.Value = tuple.value;
                        break;
                }
            }

            // The flag must be cleared before UpdatePageFilter runs. The filter is then written
            // once from the final slider values, and the surface is repainted once.
            this.isBatching = false;
            this.UpdatePageFilter();
            this.DocumentCanvasView.InvalidateSurface();
        }

        /// <summary>
        /// Rotates the image/
        /// </summary>
        private void Rotate()
        {
            // Each call adds 90 degrees to the current angle. Any wrapping of the value is left to
            // SetRotatation.
            this.CurrentPage.SetRotatation(this.CurrentPage.Degrees + 90);
            this.DocumentCanvasView.InvalidateSurface();
        }

        #endregion Slider

        #region ButtomView

        /// <summary>
        /// Shows the filter.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>Returns void.</returns>
        private async Task ShowFilterAsync(View view)
        {
            // Choosing the panel that is already showing does nothing. A null view is also
            // ignored, so the current panel stays visible.
            if (view == this.currentFilter && view?.IsVisible == true)
            {
                return;
            }

            if (view == null)
            {
                return;
            }

            // The previous panel slides down and fades out completely before the new one is shown.
            // This way the two panels never animate at the same time.
            await this.HideFilter(this.currentFilter);

            this.currentFilter = view;
            view.IsVisible = true;

            await Task.WhenAll(Fade(view, 1), Slide(view, 0, 0));
        }

        /// <summary>
        /// Hides the filter.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>Returns void.</returns>
        private async Task HideFilter(View view)
        {
            if (view == null || !view.IsVisible)
            {
                return;
            }

            // The panel slides down by its own height while it fades. ShowFilterAsync later slides
            // it back to zero.
            await Task.WhenAll(Fade(view, 0), Slide(view, 0, view.Height));

            view.IsVisible = false;
        }

        #endregion ButtomView

        #region Crop

        /// <summary>
        /// Called when [touch].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="TouchActionEventArgs"/> instance containing the event data.</param>
        private void OnTouch(object sender, TouchActionEventArgs args)
        {
            if (this.BindingContext is not IDocumentScanningViewModel viewModel || viewModel.DocumentScanningState != DocumentScanningState.Editing)
            {
                return;
            }

            var edge = this.CurrentPage?.GetCorners(this.Origin)?.ToList();
            var points = this.CurrentPage?.GetTouchPoints(this.Origin)?.ToList();
            if (edge?.Any() != true || points?.Any() != true)
            {
                return;
            }

            // Touch locations arrive in view units, but the corners live in canvas pixels. For
            // example, a 1080-pixel canvas in a 360-unit-wide view gives a scale of 3, so a touch
            // at X 100 maps to pixel 300.
            var scale = this.DocumentCanvasView.CanvasSize.Width / (float)this.DocumentCanvasView.Width;

            foreach (var item in points)
            {
                // Only the first point that accepts the touch handles it. After that the method
                // returns, so a corner drag never also counts as a swipe.
                if (!item.ProcessTouchEvent(args.Id, args.Type, new SKPoint((float)args.Location.X * scale, (float)args.Location.Y * scale)))
                {
                    continue;
                }

                // A move that would make the crop outline non-convex is reverted. This keeps the
                // four corners a valid quadrilateral.
                if (!edge.Select(c => c.Center).IsConvex())
                {
                    item.UndoLastMove();
                }

                // The relative corners are stored against Origin, the rectangle the bitmap was
                // last drawn into. A drag before the first Editing paint has no valid Origin, and
                // then GetCorners returns nothing.
                this.CurrentPage.UpdateRelativeCorners(this.Origin);
                this.DocumentCanvasView.InvalidateSurface();
                return;
            }

            // Touches that miss every corner are recorded as swipe start and end points. Exited
            // counts as a release, so a finger leaving the view still ends the gesture.
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    this.start = args.Location;
                    break;
                case TouchActionType.Released:
                case TouchActionType.Exited:
                    this.end = args.Location;
                    this.MakeGesture();
                    break;
            }
        }

        /// <summary>
        /// Makes the gesture.
        /// </summary>
        private void MakeGesture()
        {
            // Movements of 60 units or less in view coordinates are treated as taps, not swipes.
            if (this.start.Distance(this.end) <= 60)
            {
                return;
            }

            var xDiff = this.start.X - this.end.X;
            var yDiff = this.start.Y - this.end.Y;

            // The dominant axis decides the direction, and ties go horizontal. For example, a move
            // from (300, 200) to (100, 260) gives xDiff 200 and yDiff -60, so it counts as a left
            // swipe.
            if (Math.Abs(xDiff) < Math.Abs(yDiff))
            {
                this.OnSwiped(yDiff > 0 ? SwipeDirection.Up : SwipeDirection.Down);
            }
            else
            {
                this.OnSwiped(xDiff > 0 ? SwipeDirection.Left : SwipeDirection.Right);
            }
        }

        /// <summary>
        /// Handles the <see cref="E:Swiped" /> event.
        /// </summary>
        /// <param name="direction">The direction.</param>
        private void OnSwiped(SwipeDirection direction)
        {
            if (this.BindingContext is not IDocumentScanningViewModel viewModel)
            {
                return;
            }

            switch (direction)
            {
                case SwipeDirection.Right:
                    // Swiping right at the first page wraps to the last page.
                    if (viewModel.CurrentPosition > 0)
                    {
                        viewModel.CurrentPosition--;
                    }
                    else
                    {
                        viewModel.CurrentPosition = viewModel.Pages.Count - 1;
                    }

                    break;
                case SwipeDirection.Left:
                    // Swiping left at the last page wraps to the first page. With a single page,
                    // both directions simply stay at position 0.
                    if (viewModel.CurrentPosition < viewModel.Pages.Count - 1)
                    {
                        viewModel.CurrentPosition++;
                    }
                    else
                    {
                        viewModel.CurrentPosition = 0;
                    }

                    break;
            }
        }

        #endregion Crop

        /// <summary>
        /// Called when [filter selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnFilterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e?.CurrentSelection?.Any() != true)
            {
                return;
            }

            if (e.CurrentSelection[0] is CustomToolbarItem selected)
            {
                selected.Command.Execute(selected.CommandParameter);
                // Clearing the selection lets the same item be tapped again, since a repeated
                // selection would not raise the event.
                this.FilterItems.SelectedItem = null;
            }
        }
    }
}
