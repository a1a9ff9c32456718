using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    /// <summary>
    /// A control showing the let's the user input different contact related information.
    /// </summary>
    public partial class ChecklistItemContactView : StackLayout
    {
        /// <summary>
        /// Builds this layout's children by parsing, at runtime, the XAML associated with this
        /// type.
        /// </summary>
        private void __InitComponentRuntime() => Extensions.LoadFromXaml(this, typeof(ChecklistItemContactView));
    }
}
