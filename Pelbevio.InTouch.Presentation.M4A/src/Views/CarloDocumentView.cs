/*
 * Shows one document entry as an inflated LinearLayout. OnFinishInflate looks up the name and size
 * text views, and assigning Document fills them from the document's FileName and Length. Document
 * must only be set after inflation has finished, because the setter writes to those views
 * directly.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using System.IO;
    using Contracts.ObjectModel;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Pelbevio.InTouch.Presentation.Common;

    [Register("pelbevio.intouch.presentation.m4a.views.CarloDocumentView")]
    internal class CarloDocumentView : LinearLayout
    {
        private IFileEx document;

        private TextView fileNameView;

        private TextView fileSizeView;

        public CarloDocumentView(Context context)
            : base(context)
        {
        }

        public CarloDocumentView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CarloDocumentView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public IFileEx Document
        {
            get
            {
                return document;
            }

            set
            {
                document = value;
                fileNameView.Text = Path.GetFileName(document.FileName);
                // Length is divided by 1024 in integer arithmetic, so the size is rounded down:
                // 2,560 bytes shows as 2 kB, and anything under 1,024 bytes shows as 0 kB.
                fileSizeView.Text = string.Format("{0} kB", document.Length / 1024);
            }
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            fileNameView = FindViewById<TextView>(Resource.Id.StationDetailsCarloDocument_FileName);
            fileSizeView = FindViewById<TextView>(Resource.Id.StationDetailsCarloDocument_FileSize);
        }
    }
}
