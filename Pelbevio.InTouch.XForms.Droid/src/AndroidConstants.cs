namespace Pelbevio.InTouch.XForms.Droid
{
  using Autofac;
  using Pelbevio.InTouch.XForms.Droid.IoC;
  using Pelbevio.InTouch.XForms.Utils;

  /// <summary>
  /// Provides that application constants for android.
  /// </summary>
  internal static class AndroidConstants
  {
    /// <summary>
    /// Enables or disables the splashscreen.
    /// </summary>
    public const bool EnableSplashscreen = true;

    /// <summary>
    /// The log tag for android.
    /// </summary>
    public const string LogTag = "Pelbevio.InTouch";

    /// <summary>
    /// The main module which provides all required services for InTouch.
    /// </summary>
    public static readonly Autofac.Module MainModule = new AndroidMainModule();

    /// <summary>
    /// The XForms module which provides all viewmodels and views.
    /// </summary>
    public static readonly Autofac.Module XFormModule = new AndroidXFormModule();
  }
}
