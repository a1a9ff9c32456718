/*
 * Hosts a CameraFragment, raises its PictureTakenResult again as SavePictureRequest with this
 * activity as sender, and lets callers register a saved image file with the Android media scanner.
 * The fragment is tagged with the full name of ICameraInteraction, so that after recreation the
 * same instance can be found again and the new activity can subscribe to it once more.
 */
using System;
using System.IO;
using Android.App;
using Android.Media;
using Android.OS;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Presentation.M4A.Fragments;
using Pelbevio.Mobile.Forms.UI;
using Android.Support.V4.Content;
using Permission = Android.Content.PM.Permission;
using Android.Support.V4.App;
using Path = System.IO.Path;
using Pelbevio.Mobile.Contracts;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// The Activity for the fragment that contains CameraFragment component.
    /// </summary>
	[ServiceBind(typeof(InTouchService))]
    [Activity(Label = "@string/Camera_Label")]
    [Presenter(typeof(M4ACameraPresenter))]
    class CameraActivity : GpsConnectionActionBarActivity, ICameraInteraction, ILocalStringProvider
    {
        /// <summary>
        /// Occours when export foto is requested.
        /// </summary>
        public event EventHandler<FunctionsDialogEventArgs> SavePictureRequest;
        
        /// <summary>
        /// Scans the file to register media.
        /// </summary>
        /// <param name="file">The file to scan</param>
        public void ScanFile(IFile file)
        {
            Log.DebugFormat("ScanFile Begin scanning file {0}", file.FileName);
            // The file name is used as the path to scan, with the MIME type image/jpeg and no
            // completion callback. The scan runs asynchronously, so the end log only marks that
            // the request was issued.
            MediaScannerConnection.ScanFile(
                this,
                new [] { file.FileName },
                new [] {"image/jpeg"},
                null);
            Log.Debug("ScanFile End scanning file.");
        }

        /// <summary>
        /// Create handler.
        /// </summary>
        /// <param name="bundle">Instance state</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView (Resource.Layout.Camera);
            // A null bundle means a fresh start. Otherwise the fragment manager has already
            // restored the fragment, and adding another one would duplicate it.
            if (null == bundle)
            {
                var fragment = new CameraFragment();
                fragment.PictureTakenResult += FragmentOnPictureTakenResult;
                var transaction = FragmentManager.BeginTransaction();
                transaction.Add(Resource.Id.CameraFragment, fragment,
                    typeof (ICameraInteraction).FullName);
                transaction.Commit();
            }
            else
            {
                // The tag must match the one used in Add above. If no fragment is found, pictures
                // are still taken but nothing is relayed.
                var fragment = FragmentManager.FindFragmentByTag(typeof (ICameraInteraction).FullName);
                if (fragment != null)
                {
                    ((CameraFragment)fragment).PictureTakenResult += FragmentOnPictureTakenResult;
                }
            }
        }

        /// <summary>
        /// Relays request to save picture.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="functionsDialogEventArgs">The event data.</param>
        private void FragmentOnPictureTakenResult(object sender, FunctionsDialogEventArgs functionsDialogEventArgs)
        {
            // If nothing subscribes, the result is dropped and nothing is logged.
            if (SavePictureRequest != null)
            {
                SavePictureRequest(this, functionsDialogEventArgs);
                Log.Debug("FragmentOnPictureTakenResult SavePictureRequest event was fired.");
            }
        }
    }
}
