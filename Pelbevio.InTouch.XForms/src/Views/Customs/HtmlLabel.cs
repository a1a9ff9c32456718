using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// A label whose text is HTML; the platform renderer shows it formatted, with links.
    /// </summary>
    public class HtmlLabel : Label
    {
    }
}
