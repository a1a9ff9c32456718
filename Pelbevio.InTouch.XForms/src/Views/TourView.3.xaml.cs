using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Resources.Localization;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Models;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views
{
    /// <summary>
    /// Represents ListView container for the tour stops.
    /// </summary>
    public partial class TourView
    {

    }
}
