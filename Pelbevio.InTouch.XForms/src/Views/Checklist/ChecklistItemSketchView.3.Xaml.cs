using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using Xamarin.CommunityToolkit.Extensions;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Drawing;
using Pelbevio.InTouch.XForms.Utils.SketchViews.Tools;
using Pelbevio.InTouch.XForms.Views.Extensions;
using Pelbevio.InTouch.XForms.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.ViewModels.ChecklistViewModels;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Views.Popups;

namespace Pelbevio.InTouch.XForms.Views.Checklist
{
    public partial class ChecklistItemSketchView : StackLayout
    {
    }
}
