/*
 * Shows a grid of station pictures whose file paths arrive as a string-list extra. OnCreate
 * decodes a square thumbnail for each path and caches it by path. A failed decode is logged, and
 * that path stays in the grid without an image. The grid adapter calls StationPictureConverter for
 * each cell, which sets the cached image and tags the view with its path. Tapping a tagged image
 * opens the file in an external viewer chosen by MIME type, and OnDestroy recycles the cached
 * bitmaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Pelbevio.InTouch.Presentation.Common;
using Pelbevio.Mobile.Forms.M4A;
using Pelbevio.Mobile.Forms.UI;
using File = Java.IO.File;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
  [Activity(Label = "@string/StationDetail_StationPictures")]
  [ServiceBind(typeof(InTouchService))]
  public class StationPicturesActivity : GpsConnectionActionBarActivity
  {
    public const string StationPictureNames = "StationPictureNames";
    private Dictionary<string, Bitmap> pictureThumbnails;
    private int thumbnailSize;

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      SetContentView(Resource.Layout.StationPictures);

      // Four thumbnails fit a row, e.g. a 1080 px wide screen gives 270 x 270 px thumbnails.
      thumbnailSize = Resources.DisplayMetrics.WidthPixels / 4;
      pictureThumbnails = new Dictionary<string, Bitmap>();
      IList<string> list = Intent.GetStringArrayListExtra(StationPictureNames);

      foreach (string picture in list)
      {
        try
        {
          // A repeated path makes Add throw, which lands in the same catch and is logged; the
          // first thumbnail is kept.
          pictureThumbnails.Add(picture, BitmapExtensions.CreateBitmapThumbnail(picture, thumbnailSize, thumbnailSize));
        }
        catch (Exception e)
        {
          Log.Error(string.Format("Failed to create image thumbnail, path: {0}", picture), e);
        }
      }

      // The adapter gets the full list, including paths whose thumbnail failed, so those cells are
      // bound without a bitmap.
      var adapter = new SoloAdapter<string>(StationPictureConverter, this, Resource.Layout.StationPictureItem);
      adapter.SetItems(list);
      FindViewById<GridView>(Resource.Id.StationPictures_GridView).Adapter = adapter;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      if (pictureThumbnails != null)
      {
        foreach (Bitmap thumbnail in pictureThumbnails.Values)
        {
          // Recycle frees the bitmap's pixel memory before Dispose releases the managed wrapper.
          thumbnail.Recycle();
          thumbnail.Dispose();
        }

        pictureThumbnails.Clear();
      }

      pictureThumbnails = null;
    }

    private void StationPictureConverter(string fileName, View convertView, bool newView)
    {
      // The click handler is attached once per created view and reads the current file name from the tag.
      var imageView = convertView.FindViewById<ImageView>(Resource.Id.StationPictureItem_Image);
      // The tag is reset on every bind because recycled views can show a different file; it is
      // null for paths without a thumbnail, so tapping them does nothing.
      imageView.Tag = pictureThumbnails.ContainsKey(fileName) ? new Java.Lang.String(fileName) : null;
      if (newView)
      {
        // Attached only to freshly created views; reused views keep their handler, which reads the
        // tag at click time.
        imageView.Click += (s, e) =>
        {
          Java.Lang.Object tag = ((View)s).Tag;
          if (tag != null)
          {
            PictureThumbnailClick(tag.ToString());
          }
        };
      }

      if (pictureThumbnails.ContainsKey(fileName))
      {
        imageView.LayoutParameters = new AbsListView.LayoutParams(thumbnailSize, thumbnailSize);
        imageView.SetScaleType(ImageView.ScaleType.Center);
        imageView.SetAdjustViewBounds(true);
        imageView.SetMaxWidth(thumbnailSize);
        imageView.SetMaxHeight(thumbnailSize);

        imageView.SetImageBitmap(pictureThumbnails[fileName]);
      }
    }

    private void PictureThumbnailClick(string fileName)
    {
      Android.Net.Uri uri = Android.Net.Uri.FromFile(new File(fileName));
      // Trim drops the leading dot, e.g. "/p/img.jpg" gives "jpg"; a path with no extension yields
      // an empty string rather than null, so "png" applies only to a null result.
      string extension = (System.IO.Path.GetExtension(fileName) ?? "png").Trim('.', ' ');
      string mime = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

      // An unknown MIME type means the tap is ignored.
      if (mime != null)
      {
        var intent = new Intent(Intent.ActionView);
        // GrantReadUriPermission lets the viewer read the file, and NewTask runs the viewer in its
        // own task.
        intent.SetFlags(
          ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
        intent.SetDataAndType(uri, mime);
        StartActivity(intent);
      }
    }
  }
}
