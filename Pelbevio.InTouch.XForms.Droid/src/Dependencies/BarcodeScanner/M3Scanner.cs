/*
 * Drives an on-device scanner through broadcast intents rather than a vendor library. Open
 * registers a receiver for scan-result broadcasts and reports Ready, and Close unregisters it.
 * Enable and Disable send an on/off broadcast that differs only in an integer extra. Results reach
 * the scanner through the nested receiver, which raises ScanCompleted on the base class. Enable
 * and Disable return early while the scanner is closed, so Open must come first.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies.BarcodeScanner
{
  /// <summary>
  /// Barcode scanner implementation using intents
  /// </summary>
  internal sealed class M3Scanner : BarcodeScanner
  {
    /// <summary>
    /// Manufacturer of the device
    /// </summary>
    private const string Manufacturer = "M3";

    /// <summary>
    /// Intent string to enable/disable the scanner
    /// </summary>
    private const string ScannerActionEnable = "com.android.server.scannerservice.m3onoff";

    /// <summary>
    /// Intent extra string to enable/disable the scanner
    /// </summary>
    private const string ScannerExtraEnable = "scanneronoff";

    /// <summary>
    /// Intent string for scan results
    /// </summary>
    private const string ScannerActionBarcode = "com.android.server.scannerservice.broadcast";

    /// <summary>
    /// Scan result data
    /// </summary>
    private const string ScannerExtraBarcodeData = "m3scannerdata";

    private ScanBroadcastReceiver? scanBroadcastReceiver;

    /// <summary>
    /// Gets whether this scanner implementation is supported by the device
    /// </summary>
    public static bool IsScannerAvailable => Build.Manufacturer?.Contains(Manufacturer, StringComparison.InvariantCultureIgnoreCase) ?? false;

    /// <inheritdoc/>
    public override bool IsAvailable => IsScannerAvailable;

    /// <summary>
    /// Tries to create an instance or a dummy implementation
    /// </summary>
    /// <returns>instance</returns>
    public static IBarcodeScanner Create()
    {
      // Any exception while constructing yields the shared DummyScanner, whose IsAvailable is
      // false, instead of propagating to the caller.
      try
      {
        return new M3Scanner();
      }
      catch
      {
        return DummyScanner.Instance;
      }
    }

    /// <inheritdoc/>
    public override void Open()
    {
      // Repeated Open calls are ignored, so the receiver is never registered twice.
      if (this.IsOpened)
      {
        return;
      }

      base.Open();

      this.scanBroadcastReceiver = new ScanBroadcastReceiver(this);

      IntentFilter intentFilter = new IntentFilter();
      intentFilter.AddAction(M3Scanner.ScannerActionBarcode);

      // From API level 33 the RegisterReceiver overload with a flags argument is used; older
      // levels use the two-argument overload.
      if ((int)Build.VERSION.SdkInt >= 33)
      {
        Android.App.Application.Context.RegisterReceiver(
          scanBroadcastReceiver,
          intentFilter,
          ActivityFlags.FromBackground);
      }
      else
      {
        Android.App.Application.Context.RegisterReceiver(
          scanBroadcastReceiver,
          intentFilter);
      }

      // Ready is reported as soon as the receiver is registered; no reply from the device is
      // awaited.
      this.OnScannerStatusChanged(ScannerStatus.Ready);
    }

    /// <inheritdoc/>
    public override void Close()
    {
      if (!this.IsOpened)
      {
        return;
      }

      base.Close();
      this.Disable();

      Application.Context.UnregisterReceiver(this.scanBroadcastReceiver);
      this.scanBroadcastReceiver = null;
    }

    /// <inheritdoc/>
    public override void Enable()
    {
      if (!this.IsOpened || this.IsEnabled)
      {
        return;
      }

      base.Enable();

      // Enable and Disable use the same action and extra key; only the integer value differs, 1
      // here and 0 in Disable.
      Intent intent = new Intent(M3Scanner.ScannerActionEnable);
      intent.PutExtra(M3Scanner.ScannerExtraEnable, 1);
      Application.Context.SendBroadcast(intent);
    }

    /// <inheritdoc/>
    public override void Disable()
    {
      if (!this.IsOpened)
      {
        return;
      }

      // Unlike Enable there is no IsEnabled check, so the off broadcast is sent every time this
      // runs on an open scanner.
      base.Disable();

      Intent intent = new Intent(M3Scanner.ScannerActionEnable);
      intent.PutExtra(M3Scanner.ScannerExtraEnable, 0);
      Application.Context.SendBroadcast(intent);
    }

    /// <summary>
    /// Broadcast receiver for scan results
    /// </summary>
    private class ScanBroadcastReceiver : BroadcastReceiver
    {
      /// <summary>
      /// Held weakly so the registered receiver alone does not keep the scanner alive; once it has
      /// been collected, broadcasts are ignored.
      /// </summary>
      private readonly WeakReference<M3Scanner> scanner;

      public ScanBroadcastReceiver(M3Scanner scanner)
      {
        this.scanner = new WeakReference<M3Scanner>(scanner);
      }

      public override void OnReceive(Context? context, Intent? intent)
      {
        if (this.scanner.TryGetTarget(out M3Scanner scanner))
        {
          // Only the scan-result action is handled, compared ignoring case; a null intent or
          // action counts as no match.
          if (intent?.Action?.Equals(M3Scanner.ScannerActionBarcode, StringComparison.OrdinalIgnoreCase) ?? false)
          {
#pragma warning disable CA1422 // Type or member Intent.GetStringExtra(string) is obsolete on: API level 33.0: Use getStringExtra(String,String) instead
            string data = intent.GetStringExtra(M3Scanner.ScannerExtraBarcodeData);
#pragma warning restore CA1422
            // If the string extra is absent, the integer extra "value" is used, formatted with the
            // invariant culture; with neither present the code becomes "-1".
            data ??= intent.GetIntExtra("value", -1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            scanner.OnScanCompleted(data);
          }
        }
      }
    }
  }
}
