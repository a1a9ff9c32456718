using System;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Views;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// Camera preview.
    /// </summary>
    public sealed class CameraPreview : SurfaceView, ISurfaceHolderCallback
    {
        /// <summary>
        /// Holds the log.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the display.
        /// </summary>
        private readonly Display display;

        /// <summary>
        /// Holds the camera.
        /// </summary>
        private Camera camera;

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraPreview"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dislay">The dislay.</param>
        public CameraPreview(Context context, Display dislay)
            : base(context)
        {
            this.display = dislay;
            // Registers this view for its own surface lifecycle callbacks, so the camera must be
            // assigned before the surface is created.
            this.Holder.AddCallback(this);
            this.Holder.SetType(SurfaceType.PushBuffers);
        }

        /// <summary>
        /// Gets the display orientation.
        /// </summary>
        /// <value>
        /// The display orientation.
        /// </value>
        public int DisplayOrientation { get; private set; }

        /// <summary>
        /// Gets the layout orientation.
        /// </summary>
        /// <value>
        /// The layout orientation.
        /// </value>
        public int LayoutOrientation { get; private set; }

        /// <summary>
        /// Sets the camera.
        /// </summary>
        /// <value>
        /// The camera.
        /// </value>
        public Camera Camera
        {
            set
            {
                this.camera = value;
            }
        }

        /// <summary>
        /// This is called immediately after any structural changes (format or size) have been made to the surface.
        /// This method is always called at least once, after surfaceCreated(SurfaceHolder).
        /// </summary>
        /// <param name="holder">The new <see cref="ISurfaceHolder"/>.</param>
        /// <param name="format">The new <see cref="Format"/> of the surface.</param>
        /// <param name="width">The new width of the surface.</param>
        /// <param name="height">The new height of the surface.</param>
        public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
            if (holder.Surface == null)
            {
                return;
            }

            // Set for 90 and 270 degree rotations, where the surface width and height are passed
            // to the size search in the opposite order.
            var swapped = false;

            var surfaceOrientation = this.display.Rotation;
            int degrees = 0;
            switch (surfaceOrientation)
            {
                case SurfaceOrientation.Rotation0:
                    degrees = 0;
                    break;
                case SurfaceOrientation.Rotation90:
                    degrees = 90;
                    swapped = true;
                    break;
                case SurfaceOrientation.Rotation180:
                    degrees = 180;
                    break;
                case SurfaceOrientation.Rotation270:
                    degrees = 270;
                    swapped = true;
                    break;
            }

            Camera.CameraInfo info = new Camera.CameraInfo();
            // Always reads camera id 0, so the facing and mounting orientation are those of that
            // camera even if another one was opened.
            Camera.GetCameraInfo(0, info);

            var result = 0;
            if (info.Facing == CameraFacing.Front)
            {
                // Front cameras are mirrored, so the sum is inverted. Example: sensor 270 and
                // display 90 give 0, then 0.
                result = (info.Orientation + degrees) % 360;
                result = (360 - result) % 360;
            }
            else
            {
                // Back cameras: adding 360 before the modulo keeps the result non-negative.
                // Example: sensor 90 and display 270 give 180.
                result = (info.Orientation - degrees + 360) % 360;
            }

            this.DisplayOrientation = result;
            this.LayoutOrientation = degrees;
            // The camera must be assigned before the surface changes, or this call throws.
            this.camera.SetDisplayOrientation(result);
            this.camera.StopPreview();
            try
            {
                // SetBestPreviewSize returns null when the camera lists no preview sizes; that and
                // any rejection from SetParameters are logged and the preview still starts.
                Camera.Parameters parameters =
                    swapped ? this.SetBestPreviewSize(width, height) : this.SetBestPreviewSize(height, width);
                this.camera.SetParameters(parameters);
            }
            catch (Exception e)
            {
                this.log.Error(e);
            }

            // Preview restarts on every surface change with the new orientation already applied.
            this.camera.SetPreviewDisplay(holder);
            this.camera.StartPreview();
        }

        /// <summary>
        /// This is called immediately after the surface is first created.
        /// This method is always followed by SurfaceChanged.
        /// </summary>
        /// <param name="holder">The new <see cref="ISurfaceHolder"/>.</param>
        public void SurfaceCreated(ISurfaceHolder holder)
        {
            this.camera.SetPreviewDisplay(holder);
            this.camera.StartPreview();
        }

        /// <summary>
        /// This is called immediately before a surface is being destroyed.
        /// After returning from this call, you should no longer try to access this surface.
        /// </summary>
        /// <param name="holder">The current <see cref="ISurfaceHolder"/>.</param>
        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
        }

        /// <summary>
        /// Sets the best preview size.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>Parameters used for the camera.</returns>
        private Camera.Parameters SetBestPreviewSize(int width, int height)
        {
            // The target ratio is taken from the arguments as given, so callers swap width and
            // height to match the sensor's landscape sizes.
            var targetRatio = (double)width / height;
            var cameraParameters = this.camera.GetParameters();

            // Get the sizes
            var sizes = cameraParameters.SupportedPreviewSizes;
            if (sizes == null)
            {
                return null;
            }

            Camera.Size optimalSize = null;
            double minDiff = double.MaxValue;
            int targetHeight = height;

            foreach (Camera.Size size in sizes)
            {
                double ratio = (double)size.Width / size.Height;
                // First pass: skip sizes more than 1.5 times wider than the target or with an
                // aspect ratio more than 0.1 off, then pick the height closest to the target.
                if ((((double)size.Width / width) > 1.5) || Math.Abs(ratio - targetRatio) > 0.1)
                {
                    continue;
                }

                // Using >= keeps the first of equally close sizes.
                if (Math.Abs(size.Height - targetHeight) >= minDiff)
                {
                    continue;
                }

                optimalSize = size;
                minDiff = Math.Abs(size.Height - targetHeight);
            }

            // Second pass drops the ratio check and keeps only the width limit.
            if (optimalSize == null)
            {
                minDiff = double.MaxValue;
                foreach (Camera.Size size in sizes)
                {
                    if ((((double)size.Width / width) > 1.5) || Math.Abs(size.Height - targetHeight) >= minDiff)
                    {
                        continue;
                    }

                    optimalSize = size;
                    minDiff = Math.Abs(size.Height - targetHeight);
                }
            }

            // Last resort ignores the width limit too, so any non-empty list yields a size.
            if (optimalSize == null)
            {
                minDiff = double.MaxValue;
                foreach (Camera.Size size in sizes)
                {
                    if (Math.Abs(size.Height - targetHeight) >= minDiff)
                    {
                        continue;
                    }

                    optimalSize = size;
                    minDiff = Math.Abs(size.Height - targetHeight);
                }
            }

            if (optimalSize != null)
            {
                // Use the supported size as listed by the camera.
                cameraParameters.SetPreviewSize(optimalSize.Width, optimalSize.Height);
            }

            return cameraParameters;
        }
    }
}
