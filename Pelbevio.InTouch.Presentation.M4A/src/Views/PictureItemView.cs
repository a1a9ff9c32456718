using System;

using Android.Content;
using Android.Util;
using Android.Widget;

using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
	public class PictureItemView : LinearLayout
	{
		private TextView labelHeader;
		private IFile file;
		private ImageView icon;
		private Android.Views.View removeButton;

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.InTouch.Presentation.M4A.Views.PictureItemView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public PictureItemView(Context context) : base(context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.InTouch.Presentation.M4A.Views.PictureItemView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public PictureItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Pelbevio.InTouch.Presentation.M4A.Views.PictureItemView"/> class.
		/// </summary>
		/// <param name="javaReference">Java reference.</param>
		/// <param name="transfer">Transfer.</param>
		protected PictureItemView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public event EventHandler<IFile> RemoveClick;

		internal IFile File
		{
			get
			{
				return this.file;
			}

			set
			{
				this.file = value;
				// Requires OnFinishInflate to have run and a non-null value. The thumbnail is
				// built at 100 by 100 and the view is capped to the same size.
				icon.SetImageBitmap(BitmapExtensions.CreateBitmapThumbnail(file.FileName, 100, 100));
				// Android applies the max width and height only while adjustViewBounds is true, so
				// this must stay on for the 100 limits to hold.
				icon.SetAdjustViewBounds(true);
				icon.SetMaxWidth(100);
				icon.SetMaxHeight(100);

				// Shows only the file name without its directory.
				this.labelHeader.Text = System.IO.Path.GetFileName(file.FileName);
			}
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();
			labelHeader = FindViewById<TextView>(Common.Resource.Id.PictureItem_NameLabel);
			removeButton = FindViewById<Android.Views.View>(Common.Resource.Id.PictureItem_RemoveButton);
			icon = FindViewById<ImageView>(Common.Resource.Id.PictureItem_SmallImage);

			removeButton.Click += this.OnRemoveClick;
		}

		private void OnRemoveClick(object sender, System.EventArgs e)
		{
			// Passes the bound file, which is null if File was never set.
			this.RemoveClick?.Invoke(this, this.File);
		}
	}
}
