using HockeyApp.Android;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// Crash informacije.
    /// </summary>
    public class InTouchCrashInfoListener : CrashManagerListener
    {
        /// <summary>
        /// Holds the log provider.
        /// </summary>
        private readonly ILogProvider logProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="InTouchCrashInfoListener"/> class.
        /// </summary>
        /// <param name="logProvider">The log provider.</param>
        public InTouchCrashInfoListener(ILogProvider logProvider)
        {
            // The listener only reads from the log provider at crash time, so user id, contact and
            // description reflect whatever the provider holds when a report is sent, not when this
            // object was built.
            this.logProvider = logProvider;
        }

        /// <summary>
        /// Username.
        /// </summary>
        /// <value>
        /// UserID.
        /// </value>
        public override string UserID => this.logProvider.UserId;

        /// <summary>
        /// Kontaktinformacije
        /// </summary>
        /// <value>
        /// Contact.
        /// </value>
        public override string Contact => this.logProvider.Contact;

        /// <summary>
        /// Description
        /// </summary>
        /// <value>
        /// Description.
        /// </value>
        public override string Description => this.logProvider.Descritpiton;
    }
}
