using System;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Hardware;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    /// <summary>
    /// The app's own camera (CameraActivity): the back camera's preview and a button that takes a picture. Each
    /// picture is raised as PictureTakenResult with its JPEG data, turned as the device was held when it was taken.
    /// </summary>
    public class CameraFragment : Fragment, Camera.IPictureCallback
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Camera camera;
        private CameraPreview preview;
        private CameraOrientationListener orientationListener;
        private ViewGroup previewFrame;
        private View takePictureButton;

        /// <summary>
        /// Occurs when a picture was taken (PictureStream holds its JPEG).
        /// </summary>
        public event EventHandler<FunctionsDialogEventArgs> PictureTakenResult;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.CameraPreview, container, false);
            previewFrame = view.FindViewById<ViewGroup>(Resource.Id.CameraPreview);
            inflater.Inflate(Resource.Layout.CameraControls, (ViewGroup)view, true);
            takePictureButton = view.FindViewById<View>(Resource.Id.ButtonTakePicture);
            takePictureButton.Click += TakePictureClick;
            orientationListener = new CameraOrientationListener(Activity);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            try
            {
                camera = Camera.Open();
            }
            catch (Java.Lang.RuntimeException ex)
            {
                // Another app holds the camera.
                log.Error(ex);
            }

            if (camera == null)
            {
                takePictureButton.Enabled = false;
                Toast.MakeText(Activity, Resource.String.Camera_NoCamera, ToastLength.Long).Show();
                return;
            }

            // The preview is made for the opened camera; its surface starts the preview.
            preview = new CameraPreview(Activity, Activity.WindowManager.DefaultDisplay) { Camera = camera };
            previewFrame.AddView(preview);
            takePictureButton.Enabled = true;
            orientationListener.Enable();
        }

        public override void OnPause()
        {
            // The camera is given back while the screen is not in front, so other apps can use it.
            orientationListener.Disable();
            if (camera != null)
            {
                camera.StopPreview();
                camera.Release();
                camera = null;
            }

            if (preview != null)
            {
                previewFrame.RemoveView(preview);
                preview = null;
            }

            base.OnPause();
        }

        /// <summary>
        /// The JPEG of the picture taken; the preview goes on for the next one.
        /// </summary>
        public void OnPictureTaken(byte[] data, Camera camera)
        {
            camera.StartPreview();
            Toast.MakeText(Activity, Resource.String.Camera_PictureTaken, ToastLength.Short).Show();
            PictureTakenResult?.Invoke(this, new FunctionsDialogEventArgs
            {
                FunctionsDialogRequest = FunctionsDialogRequestCode.TakePicture,
                PictureStream = new MemoryStream(data),
            });
        }

        private void TakePictureClick(object sender, EventArgs e)
        {
            if (camera == null)
            {
                return;
            }

            // The JPEG is turned as the device is held now: the camera's turn on the display, the display's turn and
            // the device's.
            orientationListener.RememberOrientation();
            var parameters = camera.GetParameters();
            parameters.SetRotation((preview.DisplayOrientation + preview.LayoutOrientation + orientationListener.RememberedNormalizedOrientation) % 360);
            camera.SetParameters(parameters);
            camera.TakePicture(null, null, this);
        }
    }
}
