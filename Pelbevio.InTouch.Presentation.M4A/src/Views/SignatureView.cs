using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Reflection;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using Android.Runtime;

    /// <summary>
    /// Represents sign view for digital signature.
    /// </summary>
    [Register("pelbevio.intouch.presentation.m4a.views.SignatureView")]
    public class SignatureView : View
    {
        /// <summary>
        /// Log used only by ProcessPoint to record points that failed.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        // Width of the stroke
        private const float StrokeWidth = 5f;

        // Half of the width of the stroke
        private const float HalfStrokeWidth = StrokeWidth / 2f;

        /// <summary>
        /// Screen area touched by the current stroke. It grows point by point so only that area is
        /// redrawn.
        /// </summary>
        private readonly Rect dirtyRect = new Rect();
        private readonly Paint paint = new Paint();
        private readonly Path path = new Path();
        private readonly Paint textPaint = new Paint();

        private Bitmap signBitmap;
        private Canvas signCanvas;

        // the margin of the bitmap at orientation change
        private int offsetX;
        private int offsetY;
        private Rect bitmapRect;

        // the current point is within the bitmap bounds
        private bool insideBitmap = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureView"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attributes.</param>
        public SignatureView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureView"/> class.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="transfer"></param>
        public SignatureView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureView"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attributes.</param>
        /// <param name="defStyle">The default style.</param>
        public SignatureView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            this.Initialize();
        }

        /// <summary>
        /// Gets a value indicating whether the signature has changes.
        /// </summary>
        public bool HasChanges { get; private set; }

        /// <summary>
        /// Clears the drawing area.
        /// </summary>
        public void Clear()
        {
            // The path of the current stroke and the strokes already drawn onto signBitmap are
            // cleared.
            this.path.Reset();
            this.signCanvas?.DrawColor(Color.Transparent, PorterDuff.Mode.Clear);
            this.HasChanges = false;
            this.Invalidate();
        }

        /// <summary>
        /// Sets the drawing area from bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void SetBitmap(Bitmap bitmap)
        {
            this.path.Reset();
            this.HasChanges = false;

            if (this.signBitmap != null)
            {
                this.signBitmap.Recycle();
                this.signBitmap.Dispose();
                this.signBitmap = null;
            }

            if (bitmap != null)
            {
                int w, h;
                // The bitmap is scaled to fit by the side with the smaller ratio. For a 400x300
                // view and an 800x400 bitmap the ratios are 0.5 and 0.75, so w = 400, h = 200 and
                // offsetY = 50.
                if ((float)this.Width / bitmap.Width < (float)this.Height / bitmap.Height)
                {
                    w = this.Width;
                    h = bitmap.Height * this.Width / bitmap.Width;
                }
                else
                {
                    h = this.Height;
                    w = bitmap.Width * this.Height / bitmap.Height;
                }

                this.signBitmap = Bitmap.CreateScaledBitmap(bitmap, w, h, true);
                // CreateScaledBitmap may return the same object when no scaling is needed. That
                // object would be recycled just below, so a mutable copy is made instead.
                if (this.signBitmap == bitmap)
                {
                    this.signBitmap = bitmap.Copy(bitmap.GetConfig(), true);
                }

                this.offsetX = (this.Width - w) / 2;
                this.offsetY = (this.Height - h) / 2;

                // The caller's bitmap is recycled here, so the caller must not use it after this
                // call.
                bitmap.Recycle();
            }
            else
            {
                // For a null bitmap the blank bitmap fills the view, so the offsets are zero.
                this.offsetX = 0;
                this.offsetY = 0;
                this.signBitmap = Bitmap.CreateBitmap(this.Width, this.Height, Bitmap.Config.Argb8888);
            }

            this.bitmapRect = new Rect(this.offsetX, this.offsetY,
                this.offsetX + this.signBitmap.Width, this.offsetY + this.signBitmap.Height);

            if (this.signCanvas != null)
            {
                this.signCanvas.Dispose();
                this.signCanvas = null;
            }

            this.signCanvas = new Canvas(this.signBitmap);
            this.PostInvalidate();
        }

        /// <summary>
        /// Returns the bitmap of the drawing area.
        /// </summary>
        /// <returns>The bitmap of the drawing area.</returns>
        public Bitmap GetBitmap()
        {
            // The copy is immutable and independent, so later drawing or recycling here does not
            // affect what the caller holds. Returns null before SetBitmap has been called.
            return this.signBitmap?.Copy(this.signBitmap.GetConfig(), false);
        }

        /// <summary>
        /// Writes the given lines of text to bottom left corner of bitmap.
        /// </summary>
        /// <param name="textStrings">Representing the individual lines of text.</param>
        public void WriteTextToBitmap(string[] textStrings)
        {
            if (this.signCanvas != null && textStrings != null)
            {
                // The line height is the text size plus 4px. At size 24, lines start at y = 30,
                // 58, 86 and so on.
                float spacing = this.textPaint.TextSize + 4;

                for (int lineCount = 0; lineCount < textStrings.Length; lineCount++)
                {
                    // The y passed to DrawText is the text baseline, counted from the top of the
                    // bitmap.
                    this.signCanvas.DrawText(textStrings[lineCount], 30, 30 + (spacing * lineCount), this.textPaint);
                }
            }
        }

        /// <summary>
        /// Raises the touch event.
        /// </summary>
        /// <param name="ev">The ev.</param>
        /// <returns></returns>
        public override bool OnTouchEvent(MotionEvent ev)
        {
            // drawing is not allowed before the view is initialized
            if (this.signCanvas == null)
            {
                return true;
            }

            float eventX = ev.GetX();
            float eventY = ev.GetY();

            switch (ev.Action)
            {
                case MotionEventActions.Down:
                    // The dirty area is reset to the touch point at the start of each stroke.
                    this.dirtyRect.Top = this.dirtyRect.Bottom = (int)eventY;
                    this.dirtyRect.Right = this.dirtyRect.Left = (int)eventX;
                    this.ProcessPoint((int)eventX, (int)eventY);
                    return true;
                case MotionEventActions.Move:
                case MotionEventActions.Up:
                    int historySize = ev.HistorySize;
                    // Move events batch earlier points. Processing them all keeps fast strokes
                    // smooth rather than jagged.
                    for (int i = 0; i < historySize; i++)
                    {
                        this.ProcessPoint((int)ev.GetHistoricalX(i), (int)ev.GetHistoricalY(i));
                    }

                    this.ProcessPoint((int)eventX, (int)eventY);
                    break;
                default:
                    return false;
            }

            // The whole path of the current stroke is drawn again on every event. Drawing over the
            // same pixels again is accepted in exchange for simpler code.
            this.signCanvas.DrawPath(this.path, this.paint);
            if (ev.Action == MotionEventActions.Up)
            {
                // After Up the stroke is committed to the bitmap and the next Down starts a new
                // path.
                this.insideBitmap = false;
                this.HasChanges = true;
                this.path.Reset();
            }

            // The area is grown by half the stroke width so the edges of the line are repainted
            // too.
            this.Invalidate(
                (int)(this.dirtyRect.Left - HalfStrokeWidth),
                (int)(this.dirtyRect.Top - HalfStrokeWidth),
                (int)(this.dirtyRect.Right + HalfStrokeWidth),
                (int)(this.dirtyRect.Bottom + HalfStrokeWidth));

            return true;
        }

        /// <summary>
        /// Disposes of the SignatureView.
        /// </summary>
        /// <param name="disposing">True, if the object is being disposed. Else false.</param>
        protected override void Dispose(bool disposing)
        {
            // Both are released before base.Dispose, whether disposing is true or false.
            if (this.signBitmap != null)
            {
                this.signBitmap.Recycle();
                this.signBitmap.Dispose();
                this.signBitmap = null;
            }

            if (this.signCanvas != null)
            {
                this.signCanvas.Dispose();
                this.signCanvas = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Draw a bitmap on canvas.
        /// </summary>
        /// <param name="canvas">Object whose drawn to.</param>
        protected override void OnDraw(Canvas canvas)
        {
            if (this.signBitmap != null)
            {
                // The bitmap is scaled into bitmapRect, which matches its own size, so it is drawn
                // 1:1 at the centring offset.
                canvas.DrawBitmap(this.signBitmap, null, this.bitmapRect, null);
            }
        }

        /// <summary>
        /// Initialize the Drawing.
        /// </summary>
        private void Initialize()
        {
            this.paint.AntiAlias = true;
            this.paint.Color = Color.Blue;
            this.paint.SetStyle(Paint.Style.Stroke);
            this.paint.StrokeJoin = Paint.Join.Round;
            this.paint.StrokeWidth = StrokeWidth;

            this.textPaint.AntiAlias = true;
            this.textPaint.Color = Color.Black;
            this.textPaint.TextSize = 24;
            this.textPaint.FakeBoldText = true;
        }

        private void ProcessPoint(int eventX, int eventY)
        {
            try
            {
                // Leaving the bitmap ends the line. Coming back starts it again with MoveTo, so no
                // line is drawn across the edge.
                if (!this.insideBitmap)
                {
                    if (this.bitmapRect.Contains(eventX, eventY))
                    {
                        this.path.MoveTo(eventX - this.offsetX, eventY - this.offsetY);
                        this.insideBitmap = true;
                    }
                }
                else
                {
                    if (!this.bitmapRect.Contains(eventX, eventY))
                    {
                        this.insideBitmap = false;
                        return;
                    }

                    this.path.LineTo(eventX - this.offsetX, eventY - this.offsetY);
                }

                // The dirty area still grows for a point that is outside and not drawn. It is only
                // used for invalidation.
                this.dirtyRect.Union(eventX, eventY);
            }
            catch (Exception e)
            {
                log.Error(e);
                log.ErrorFormat(nameof(this.ProcessPoint),
                    "ProcessPoint x={0}; y={1}; insideBitmap={2} dirtyRect = {3} bitmapRect = {4} path = {5}"
                    , eventX, eventY, this.insideBitmap, this.dirtyRect, this.bitmapRect, this.path);
            }

        }
    }
}
