/*
 * A stamp item with a sign text, a Color and an int value, all settable.
 */
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IChecklistItemStampViewModel : IChecklistItemViewModel
    {
        string Sign { get; set; }
        Color Color { get; set; }
        int Value { get; set; }
    }
}
