/*
 * Login page whose layout override skips re-laying out children when only the height shrinks at an
 * unchanged width.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelbevio.InTouch.XForms.Views.Service;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;

namespace Pelbevio.InTouch.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyLoginPage : ContentPage
    {
        #region Fields

        /// <summary>
        /// Starts at zero, so the first call lays out.
        /// </summary>
        private Size previousSize = new Size();

        #endregion

        #region Constructors

        public CompanyLoginPage()
        {
            this.InitializeComponent();

            PageService.Inject(this, null, null, null, null, null, null, null, null, null, null, null, null);
        }

        #endregion

        #region Override methods

        /// <inheritdoc />
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Example: 400x800 then 400x500 skips layout; 500x500 or 400x900 lays out.
            if (Math.Abs(width - this.previousSize.Width) > double.Epsilon ||
                height >= this.previousSize.Height)
            {
                base.LayoutChildren(x, y, width, height);
            }

            // Recorded even when layout was skipped, so later calls compare against the latest
            // size, not the last laid-out one.
            this.previousSize.Width = width;
            this.previousSize.Height = height;
        }

        #endregion
    }
}
