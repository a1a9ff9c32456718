/*
 * Gives the partial App class one static logger, usable from its other partial parts.
 */
using Xamarin.Forms;
using Pelbevio.Mobile.Contracts.Logger;
using LogManager = Pelbevio.Mobile.Common.Logger.LogManager;

namespace Pelbevio.InTouch.XForms
{
    public partial class App : Application
    {
        /// <summary>
        /// Static readonly, so it is set once and shared by every instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(App));
    }
}
