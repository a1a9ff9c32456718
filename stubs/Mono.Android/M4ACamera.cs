// Stand-in for the camera parts of Android that the M4A app's own camera screen (CameraFragment, CameraPreview,
// CameraOrientationListener) calls: the device's back camera (Android.Hardware.Camera: open, release, preview on a
// surface, parameters, taking a picture), a SurfaceView whose surface is made right after the view (its holder calls
// back SurfaceCreated and SurfaceChanged, the display's size), the orientation sensor (a device held upright), the
// activity's window manager and toasts. There is no image sensor: what the camera sees is a picture file that a
// test or the start puts before it (Camera.Pictures, as stubs/Plugin.Media's CrossMedia.CameraImages); taking a
// picture delivers the next one's bytes as its JPEG, and with none queued a blank (grey) JPEG of the camera's
// picture size, as a camera always delivers a picture. The camera is free again once the process that held it
// ends (the host's Stop). Nothing is shown.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.Hardware
{
    public enum CameraFacing
    {
        Back = 0,
        Front = 1,
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3,
    }

    /// <summary>The device's one camera (a back camera, while the host's features have one); one client at a time.</summary>
    public sealed class Camera : Java.Lang.Object
    {
        private static Camera opened;
        private Parameters parameters = new Parameters();
        private bool previewing;

        private Camera()
        {
        }

        /// <summary>Paths of the picture files the camera sees next, oldest first.</summary>
        public static ConcurrentQueue<string> Pictures { get; } = new ConcurrentQueue<string>();

        public interface IPictureCallback
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public interface IShutterCallback
        {
            void OnShutter();
        }

        /// <summary>The first back camera, or null if the device has none; it throws while another client holds it.</summary>
        public static Camera Open()
        {
            if (!PackageManager.SystemFeatures.Contains(PackageManager.FeatureCamera))
                return null;
            if (opened != null)
                throw new Java.Lang.RuntimeException("Fail to connect to camera service");
            return opened = new Camera();
        }

        /// <summary>The camera service gives back the camera of a process that ended.</summary>
        internal static void Reset() => opened = null;

        public static void GetCameraInfo(int cameraId, CameraInfo cameraInfo)
        {
            // A back camera whose sensor is mounted for landscape, as on most phones.
            cameraInfo.Facing = CameraFacing.Back;
            cameraInfo.Orientation = 90;
        }

        public int DisplayOrientation { get; private set; }

        public void SetDisplayOrientation(int degrees) => DisplayOrientation = degrees;

        public Parameters GetParameters() => parameters;

        public void SetParameters(Parameters parameters) => this.parameters = parameters ?? throw new Java.Lang.RuntimeException("setParameters failed");

        public void SetPreviewDisplay(ISurfaceHolder holder)
        {
        }

        public void StartPreview() => previewing = true;

        public void StopPreview() => previewing = false;

        public void Release()
        {
            previewing = false;
            if (opened == this)
                opened = null;
        }

        /// <summary>Takes the next picture before the camera: the preview stops, and the JPEG callback gets its bytes on the main thread.</summary>
        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            if (!previewing)
                throw new Java.Lang.RuntimeException("takePicture failed");
            previewing = false;
            var data = Pictures.TryDequeue(out var path) ? File.ReadAllBytes(path) : BlankJpeg(parameters.PictureSize);
            new Handler(Looper.MainLooper).Post(() =>
            {
                shutter?.OnShutter();
                jpeg?.OnPictureTaken(data, this);
            });
        }

        /// <summary>A grey picture of the size, as the camera's JPEG.</summary>
        private static byte[] BlankJpeg(Size size)
        {
            var blank = Bitmap.CreateBitmap(size.Width, size.Height, Bitmap.Config.Argb8888);
            blank.EraseColor(new Color(unchecked((int)0xFF808080)));
            using (var jpeg = new MemoryStream())
            {
                blank.Compress(Bitmap.CompressFormat.Jpeg, 90, jpeg);
                return jpeg.ToArray();
            }
        }

        public sealed class CameraInfo : Java.Lang.Object
        {
            public CameraFacing Facing { get; set; }
            public int Orientation { get; set; }
        }

        public sealed class Size : Java.Lang.Object
        {
            public Size(int width, int height) => (Width, Height) = (width, height);

            public int Width { get; }
            public int Height { get; }
        }

        public sealed class Parameters : Java.Lang.Object
        {
            public IList<Size> SupportedPreviewSizes { get; } = new List<Size> { new Size(1920, 1080), new Size(1280, 720), new Size(640, 480) };

            public Size PreviewSize { get; private set; } = new Size(640, 480);

            /// <summary>The size pictures are taken in.</summary>
            public Size PictureSize { get; } = new Size(1920, 1080);

            /// <summary>The turn the JPEG is taken with.</summary>
            public int Rotation { get; private set; }

            public void SetPreviewSize(int width, int height) => PreviewSize = new Size(width, height);

            public void SetRotation(int rotation) => Rotation = rotation;
        }
    }
}

namespace Android.Views
{
    public enum SurfaceType
    {
        Normal = 0,
        PushBuffers = 3,
    }

    public sealed class Surface : Java.Lang.Object
    {
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public interface ISurfaceHolder
    {
        Surface Surface { get; }
        void AddCallback(ISurfaceHolderCallback callback);
        void SetType(SurfaceType type);
    }

    /// <summary>A view with a drawing surface of its own: the surface is made on the main loop's next turn, the display's size.</summary>
    public class SurfaceView : View
    {
        public SurfaceView(Context context)
            : base(context)
        {
            var holder = new SurfaceHolder();
            Holder = holder;
            new Handler(Looper.MainLooper).Post(() => holder.Create(context.Resources.DisplayMetrics));
        }

        public ISurfaceHolder Holder { get; }

        private sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            private readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();

            public Surface Surface { get; private set; }
            public SurfaceType Type { get; private set; }

            public void AddCallback(ISurfaceHolderCallback callback) => callbacks.Add(callback);

            public void SetType(SurfaceType type) => Type = type;

            internal void Create(Android.Util.DisplayMetrics metrics)
            {
                Surface = new Surface();
                foreach (var callback in callbacks.ToArray())
                {
                    callback.SurfaceCreated(this);
                    callback.SurfaceChanged(this, Android.Graphics.Format.Opaque, metrics.WidthPixels, metrics.HeightPixels);
                }
            }
        }
    }

    /// <summary>The orientation sensor: the device is held upright, which an enabled listener is told once.</summary>
    public abstract class OrientationEventListener : Java.Lang.Object
    {
        public const int UnknownOrientation = -1;
        private bool enabled;

        protected OrientationEventListener(Context context, Android.Hardware.SensorDelay rate)
        {
        }

        public abstract void OnOrientationChanged(int orientation);

        public void Enable()
        {
            if (enabled)
                return;
            enabled = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (enabled)
                    OnOrientationChanged(0);
            });
        }

        public void Disable() => enabled = false;
    }
}

namespace Android.App
{
    public partial class Activity
    {
        public IWindowManager WindowManager => Android.Views.WindowManager.Instance;
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public partial class Toast
    {
        public string Text { get; private set; }

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context) { Text = context.GetString(resId) };
    }
}
