/*
 * Presents a photo checklist field as size and count summaries, an expandable list of picture rows
 * and a take-picture button. Pictures are kept in IChecklistStorage as a file collection under the
 * item key, so ReadData first finds the checklist item with this view's Number and keeps the
 * storage and key for later calls. UpdateDesignation refreshes the summaries and rebuilds the rows
 * when their count no longer matches storage. Removing a row deletes the file, refreshes the view
 * and saves, which is why WriteData has nothing to do.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Views
{
    using System;
    using System.Linq;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Contracts.DataAccess;

    using Contracts.ObjectModel;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.Presentation.Common;

    public class CheckListImageView : ChecklistBaseView
    {
        private TextView sizeInfoView;

        private TextView countInfoView;

        private ViewGroup pictureList;

        private IChecklistStorage storage;

        private string itemKey;

        private ImageButton expandButton;

        public CheckListImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public CheckListImageView(Context context)
            : base(context)
        {
        }

        public CheckListImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CheckListImageView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public event EventHandler TakePictureClick;

        public event EventHandler OpenGalleryClick;

        public override string Designation { get; set; }

        public override void ReadData(IChecklistStorage storage)
        {
            this.storage = storage;
            // First throws if no checklist item has this view's Number, so Number must match an
            // item of the loaded checklist.
            this.itemKey = this.storage.GetItemKey(this.storage.Checklist.Items.First(i => i.Number == Number));
            var files = this.storage.GetFilesCollection(itemKey).ToList();
            this.BuildPictureList(files);

            this.UpdateDesignation();
        }

        public override void WriteData(IChecklistStorage storage)
        {
        }

        /// <summary>
        /// Needs ReadData to have run first, since it uses the storage and item key kept there.
        /// </summary>
        public void UpdateDesignation()
        {
            var files = this.storage.GetFilesCollection(itemKey).ToList();

            var size = files.Sum(f => f.Length);

            var sizeInfoString = this.Resources.GetString(Resource.String.CheckListImageView_SizeInfoString);
            if (sizeInfoString != null)
            {
                // Total bytes divided by 1024 in integer arithmetic: files of 3,000 and 2,000
                // bytes sum to 5,000, which is shown as 4.
                this.sizeInfoView.Text = string.Format(sizeInfoString, size / 1024);
            }

            sizeInfoString = this.Resources.GetString(Resource.String.CheckListImageView_CountInfoString);
            if (sizeInfoString != null)
            {
                this.countInfoView.Text = string.Format(sizeInfoString, files.Count, this.Designation);
            }

            // Rows are rebuilt from scratch only when their count differs from the stored file
            // count, for example after a file has been added to storage.
            if (this.pictureList.ChildCount != files.Count)
            {
                this.pictureList.RemoveAllViews();
                this.BuildPictureList(files);
            }
        }

        public override bool CheckMandatory()
        {
            // The field passes once at least one picture is stored; otherwise the size summary
            // turns red.
            if (this.storage.GetFilesCollection(itemKey).Any())
            {
                this.sizeInfoView.SetTextColor(GetColor(Android.Resource.Attribute.TextColorSecondary));
                return true;
            }

            this.sizeInfoView.SetTextColor(Color.Red);
            return false;
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            this.countInfoView = FindViewById<TextView>(Resource.Id.CheckListImageView_Count);
            this.sizeInfoView = FindViewById<TextView>(Resource.Id.CheckListImageView_Size);
            this.expandButton = FindViewById<ImageButton>(Resource.Id.CheckListImageView_ExpandButton);
            this.expandButton.Click += this.OnExpandList;
            this.pictureList = FindViewById<ViewGroup>(Resource.Id.CheckListImageView_ImageList);
            FindViewById(Resource.Id.CheckListImageView_TakePicture).Click += this.OnTakePicture;
        }

        private void UpdateView(IFile file, View convertview)
        {
            var view = convertview as PictureItemView;
            if (view != null)
            {
                view.File = file;
                // Each inflated row gets its own subscription, so its remove action reports which
                // file to delete.
                view.RemoveClick += this.OnRemoveFile;
            }
        }

        private void OnRemoveFile(object sender, IFile file)
        {
            // The row is removed before UpdateDesignation runs, so its count comparison matches
            // storage and no rebuild is triggered.
            pictureList.RemoveView((View)sender);
            this.storage.DeleteFile(this.itemKey, file);
            this.UpdateDesignation();
            this.storage.Save();
        }

        private void BuildPictureList(System.Collections.Generic.List<IFileEx> items)
        {
            foreach (var file in items)
            {
                // Rows are inflated without a parent and added afterwards. A layout whose root is
                // not a PictureItemView gets no file and no remove handler.
                var view = LayoutInflater.From(this.Context).Inflate(Resource.Layout.PictureItem, null);
                this.UpdateView(file, view);
                this.pictureList.AddView(view);
            }
        }

        private void OnOpenGallery(object sender, EventArgs eventArgs)
        {
            OpenGalleryClick?.Invoke(sender, eventArgs);
        }

        private void OnTakePicture(object sender, EventArgs eventArgs)
        {
            TakePictureClick?.Invoke(sender, eventArgs);
        }

        private void OnExpandList(object sender, EventArgs e)
        {
            this.pictureList.Visibility = this.pictureList.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
            // The icon is chosen after the toggle, so a visible list shows the collapse image.
            this.expandButton.SetImageResource(this.pictureList.Visibility == ViewStates.Visible ? Resource.Drawable.colapse : Resource.Drawable.expand);
        }
    }
}
