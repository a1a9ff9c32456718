using Pelbevio.InTouch.XForms.Contracts.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    /// <summary>
    /// Control for checklist item view
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistItemContactView : StackLayout
    {
    }
}
