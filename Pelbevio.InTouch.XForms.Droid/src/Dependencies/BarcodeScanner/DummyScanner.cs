using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies.BarcodeScanner
{
  /// <summary>
  /// Dummy implementation of <see cref="IBarcodeScanner"/>
  /// </summary>
  internal sealed class DummyScanner : BarcodeScanner
  {
    static DummyScanner()
    {
      // One shared instance stands in whenever a maker-specific scanner cannot be built.
      Instance = new DummyScanner();
    }

    /// <summary>
    /// The constructor is private so that Instance is the only way to get a dummy.
    /// </summary>
    private DummyScanner()
    {
    }

    /// <summary>
    /// Gets the singleton instance
    /// </summary>
    public static DummyScanner Instance { get; }

    /// <inheritdoc/>
    public override bool IsAvailable => false;
  }
}
