using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views
{
    public partial class LoadingUnitsReturnPage
    {
        /// <summary>
        /// Loads the view of one loading unit for the page's item template; the page and the
        /// template's parents are handed over by the page's InitializeComponent.
        /// </summary>
        private sealed class LoadingUnitTemplate
        {
            internal object[] parentValues;
            internal LoadingUnitsReturnPage root;

            internal object LoadDataTemplate() => this.root.CreateLoadingUnitTemplate().CreateContent();
        }
    }
}

namespace Pelbevio.InTouch.XForms.Views.Stop
{
    public partial class StopItemPositionsView
    {
        /// <summary>
        /// Loads the view of one package code (SSCC) of the position.
        /// </summary>
        private class SsccCodeTemplate
        {
            internal object[] parentValues;
            internal StopItemPositionsView root;

            internal object LoadDataTemplate() => new StopItemSSCCView();
        }

        /// <summary>
        /// Loads the view of one package the driver found over the position's codes.
        /// </summary>
        private sealed class SsccOverTemplate : SsccCodeTemplate
        {
        }
    }
}
