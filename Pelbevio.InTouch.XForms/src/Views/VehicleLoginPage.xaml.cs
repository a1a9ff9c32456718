/*
 * Lays out the page's children at the tallest height seen since the width last changed, so that
 * shrinking only the height does not squeeze the content.
 */
using Pelbevio.InTouch.XForms.Views.Service;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VehicleLoginPage : ContentPage
	{
		/// <summary>
		/// Starting at zero makes the first layout with a nonzero width count as a horizontal
		/// resize.
		/// </summary>
		Size previousSize = new Size(0, 0);
        double maxHeight = -1;

        public VehicleLoginPage()
		{
			InitializeComponent();

            PageService.Inject(this);
		}

        /// <summary>Allows to compensate vertical resizing of the page.</summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            bool horizontalResizing = Math.Abs(width - previousSize.Width) > double.Epsilon;

            // Width 400, then heights 800 and 500: maxHeight stays 800.
            maxHeight = horizontalResizing ? height : Math.Max(maxHeight, height);

            if (horizontalResizing)
            {
                base.LayoutChildren(x, y, width, height);
            }
            else
            {
                double originalHeight = height;

                // Only a shrink is replaced by maxHeight; a grow uses the real height.
                if (height < previousSize.Height)
                {
                    originalHeight = maxHeight;
                }

                base.LayoutChildren(x, y, width, originalHeight);
            }

            previousSize.Width = width;
            previousSize.Height = height;
        }

    }
}
