namespace Xamarin.CommunityToolkit.Initializer
{
  using Xamarin.CommunityToolkit.Helpers;

  /// <summary>
  /// Unused at runtime; referencing XCT keeps the linker from stripping the toolkit assembly.
  /// </summary>
  internal sealed class XCTInitCaller

  {
    /// <summary>
    /// Nur dafür da das CommunityToolkit nicht verlinkt wird.
    /// </summary>
    public void CallInit()
    {
      XCT.Init();
    }

  }
}
