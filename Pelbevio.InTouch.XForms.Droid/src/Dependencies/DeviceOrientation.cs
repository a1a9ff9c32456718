/*
 * Reports the Android display's size and rotation, and raises OrientationChanged when the rotation
 * differs from the last one seen. Sizes come from the current activity's DisplayMetrics, as raw
 * pixels and as pixels divided by Density. Rotation is read from the window manager's default
 * display and mapped through OrientationMapping. OrientationHasChanged must be called from outside
 * when a change may have happened; it compares against the static CachedOrientation, notifies
 * subscribers through a WeakEventManager, then updates the cache.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms;
using Android.Util;
using System.Collections.Generic;
using Plugin.CurrentActivity;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Enums;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    internal sealed class DeviceOrientation : IDeviceOrientation
    {
        #region Private mappings

        /// <summary>
        /// Rotation90 maps to LandscapeLeft and Rotation270 to LandscapeRight.
        /// </summary>
        private static readonly Dictionary<SurfaceOrientation, Orientation> OrientationMapping = new Dictionary<SurfaceOrientation, Orientation>
        {
            { SurfaceOrientation.Rotation0, Orientation.Portrait },
            { SurfaceOrientation.Rotation180, Orientation.PortraitUpsideDown },
            { SurfaceOrientation.Rotation90, Orientation.LandscapeLeft },
            { SurfaceOrientation.Rotation270, Orientation.LandscapeRight }
        };

        /// <summary>
        /// Pairs each orientation with its 180-degree opposite; moving within a pair keeps width
        /// and height unchanged.
        /// </summary>
        private static readonly Dictionary<Orientation, Orientation> SameOrientationMapping = new Dictionary<Orientation, Orientation>
        {
            { Orientation.LandscapeLeft, Orientation.LandscapeRight },
            { Orientation.LandscapeRight, Orientation.LandscapeLeft },
            { Orientation.Portrait, Orientation.PortraitUpsideDown },
            { Orientation.PortraitUpsideDown, Orientation.Portrait }
        };

        #endregion

        #region Private attributes & properties

        /// <summary>
        /// Handlers are held weakly, so a subscriber that never unsubscribes can still be garbage
        /// collected.
        /// </summary>
        private readonly WeakEventManager weakEventManager = new WeakEventManager();

        private static IWindowManager WindowManager
        {
            get
            {
                return CrossCurrentActivity.Current?.AppContext?.GetSystemService(Context.WindowService)?.JavaCast<IWindowManager>();
            }
        }

        private static DisplayMetrics DisplayMetrics
        {
            get
            {
                return CrossCurrentActivity.Current?.Activity?.ApplicationContext?.Resources?.DisplayMetrics;
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance; it starts at default(Orientation) until the
        /// first detected change.
        /// </summary>
        private static Orientation CachedOrientation { get; set; }

        #endregion

        #region Public events

        public event System.EventHandler<OrientationChangedEventArgs> OrientationChanged
        {
            add
            {
                weakEventManager.AddEventHandler(value);
            }
            remove
            {
                weakEventManager.RemoveEventHandler(value);
            }
        }

        #endregion

        #region Public getters

        public double Width
        {
            get
            {
                // Pixels divided by Density give device-independent units, e.g. 1080 px at density
                // 2.625 gives about 411.4. Without metrics the width is 0 and the divisor 1, so
                // the result is 0.
                return ScreenWidth / (DisplayMetrics?.Density ?? 1);
            }
        }        

        public double Height
        {
            get
            {
                return ScreenHeight / (DisplayMetrics?.Density ?? 1);
            }
        }        

        public double ScreenWidth
        {
            get
            {
                return DisplayMetrics?.WidthPixels ?? 0;
            }
        }        

        public double ScreenHeight
        {
            get
            {
                return DisplayMetrics?.HeightPixels ?? 0;
            }
        }

        public Orientation CurrentOrientation
        {
            get
            {
                // Queries the display on each read and falls back to Rotation0, that is Portrait,
                // when no window manager or display is available.
                return Convert(WindowManager?.DefaultDisplay?.Rotation ?? SurfaceOrientation.Rotation0);
            }
        }        

        #endregion

        #region Public methods

        public void OrientationHasChanged()
        {
            // Nothing is raised when the rotation equals the cached one, so repeated calls without
            // a real rotation are harmless.
            if (CachedOrientation != CurrentOrientation)
            {
                OnOrientationChanged(new OrientationChangedEventArgs()
                {
                    Orientation = CurrentOrientation,
                    Height = (int)Height,
                    Width = (int)Width,
                    RealScreenSizeOrientationChange = WasRealOrientationChange(CachedOrientation, CurrentOrientation),
                });

                // The cache is updated only after subscribers have run.
                CachedOrientation = CurrentOrientation;
            }
        }

        #endregion

        #region Private methods

        private static Orientation Convert(SurfaceOrientation orientation)
        {
            if (OrientationMapping.ContainsKey(orientation))
            {
                return OrientationMapping[orientation];
            }

            // A rotation value not in the map yields the enum's default value.
            return default(Orientation);
        }

        /// <summary>
        /// Trace: LandscapeLeft and LandscapeRight are a pair, so the result is false. Portrait and
        /// LandscapeLeft are not, so it is true. The final line is reached only when newOrientation
        /// has no entry in the map.
        /// </summary>
        private static bool WasRealOrientationChange(Orientation newOrientation, Orientation previousOrientation)
        {
            if (newOrientation == previousOrientation)
            {
                return false;
            }

            if (SameOrientationMapping.ContainsKey(newOrientation))
            {
                return SameOrientationMapping[newOrientation] != previousOrientation;
            }

            return !(SameOrientationMapping.ContainsKey(previousOrientation) && SameOrientationMapping[previousOrientation] == newOrientation);
        }

        private void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            // The name passed must equal the event's name, because the manager stores and looks up
            // handlers by that string.
            weakEventManager.HandleEvent(this, e, "OrientationChanged");
        }

        #endregion
    }
}
