using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Pelbevio.Mobile.Forms.UI
{
    /// <summary>
    /// The pressed button.
    /// </summary>
    public class PressedButton : Button, IPermanentPress
    {
        /// <summary>
        /// Enables or disables permanent pressed state.
        /// </summary>
        private bool permanentPressed;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.PressedButton"/> class.
        /// </summary>
        /// <param name="context">Context</param>
        public PressedButton(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.PressedButton"/> class.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="attrs">Attributes</param>
        public PressedButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.PressedButton"/> class.
        /// </summary>
        /// <param name="context">Context</param>
        /// <param name="attrs">Attributes</param>
        /// <param name="defStyle">Def style</param>
        public PressedButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pelbevio.Mobile.Forms.UI.PressedButton"/> class.
        /// </summary>
        /// <param name="javaReference">Java reference.</param>
        /// <param name="transfer">Transfer.</param>
        protected PressedButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Pelbevio.Mobile.Forms.UI.PressedButton"/>
        /// permanent pressed.
        /// </summary>
        public bool PermanentPressed
        {
            // The state is kept in a field because the Pressed override below ignores writes.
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
    }
}
