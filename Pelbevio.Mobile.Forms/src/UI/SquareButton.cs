using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Pelbevio.Mobile.Forms.UI
{
    /// <summary>
    /// The square button.
    /// </summary>
    public class SquareButton : ImageButton, IPermanentPress
    {
        /// <summary>
        /// Enables or disables permanent pressed state.
        /// </summary>
        private bool permanentPressed;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.SquareButton"/> class.
        /// </summary>
        /// <param name="context">Context</param>
        public SquareButton(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.SquareButton"/> class.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="attrs">Attributes</param>
        public SquareButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.SquareButton"/> class.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="attrs">Attributes</param>
        /// <param name="defStyle">Def style</param>
        public SquareButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.SquareButton"/> class.
        /// </summary>
        /// <param name="javaReference">Java reference.</param>
        /// <param name="transfer">Transfer.</param>
        protected SquareButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets or sets the shape.
        /// </summary>
        /// <value>
        /// The shape.
        /// </value>
        public int Shape { get; set; } = 100;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Pelbevio.Mobile.Forms.UI.SquareButton"/>
        /// permanent pressed.
        /// </summary>
        public bool PermanentPressed
        {
            get
            {
                return permanentPressed;
            }

            set
            {
                permanentPressed = value;
                // Writing base.Pressed directly bypasses the empty override setter, which makes
                // this the only way the visual state changes.
                base.Pressed = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Button is pressed.
        /// Setting it is ignored, so the pressed state only follows <see cref="PermanentPressed"/>.
        /// </summary>
        /// <value><c>true</c> if this Button is pressed; otherwise, <c>false</c>.</value>
        public override bool Pressed
        {
            get
            {
                return this.PermanentPressed;
            }

            // Touch handling sets Pressed on every tap, so ignoring the write stops a tap from
            // clearing or toggling the state.
            set
            {
            }
        }

        /// <summary>
        /// Measure button size.
        /// </summary>
        /// <param name="widthMeasureSpec">Width measure specification.</param>
        /// <param name="heightMeasureSpec">Height measure specification.</param>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The base measure runs first, but its result is always replaced by
            // SetMeasuredDimension below.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            int width = Math.Max(this.SuggestedMinimumWidth, View.MeasureSpec.GetSize(widthMeasureSpec));
            int height = Math.Max(this.SuggestedMinimumHeight, View.MeasureSpec.GetSize(heightMeasureSpec));
            // Shape is the height as a percentage of the width. For example, a width of 200 with
            // Shape 50 gives 100, and the default of 100 gives a square. Integer math truncates
            // the result.
            int shapedHeight = width * this.Shape / 100;

            // Shaped height must keep initial dimensional constraints.
            if (shapedHeight < height)
            {
                // The height never shrinks below the spec size, so a tall spec can stop the view
                // from being square.
                shapedHeight = height;
            }

            this.SetMeasuredDimension(width, shapedHeight);
        }
    }
}
