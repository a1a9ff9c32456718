/*
 * Drives a Point Mobile scanner through its ScanManager and receives results as broadcasts. Open
 * creates the manager and a reusable DecodeResult in static fields, configures them, registers one
 * receiver for two broadcast actions and reports Ready; Close tears this down again. The nested
 * receiver reads those static fields directly to fetch each decoded result, and in single-read
 * mode disables decoding after one scan. Enable and Disable only act while the scanner is open.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Device.Common;
using Device.Sdk;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies.BarcodeScanner
{
  /// <summary>
  /// Barcode scanner implementation using <see href="https://product.pointmobile.com/category.html">Pointmobile Scanner Library</see>
  /// </summary>
  public sealed class PM80Scanner : BarcodeScanner
  {
    /// <summary>
    /// Manufacturer of the device
    /// </summary>
    private const string Manufacturer = "POINTMOBILE";

    /// <summary>
    /// Static, so the manager and result buffer are shared by every instance and reachable from the
    /// nested receiver without a scanner reference.
    /// </summary>
    private static ScanManager? scanManager;
    private static DecodeResult? decodeResult;

    private ScanBroadcastReceiver? scanBroadcastReceiver;

    private PM80Scanner()
    {
    }

    /// <summary>
    /// Gets whether this scanner implementation is supported by the device
    /// </summary>
    public static bool IsScannerAvailable
    {
      get
      {
        // Needs both a case-insensitive exact manufacturer match and a model listed in Models; for
        // example a device reporting "pointmobile" and "pm80" qualifies.
        return string.Equals(Build.Manufacturer, Manufacturer, StringComparison.OrdinalIgnoreCase) &&
            Models.Exists(model => string.Equals(Build.Model, model, StringComparison.OrdinalIgnoreCase));
      }
    }

    /// <summary>
    /// Gets models of supported devices
    /// </summary>
    private static List<string> Models { get; } = new List<string>
    {
      "PM80"
    };

    /// <inheritdoc/>
    public override bool IsAvailable => IsScannerAvailable;

    /// <summary>
    /// Tries to create an instance or a dummy implementation
    /// </summary>
    /// <returns>instance</returns>
    public static IBarcodeScanner Create()
    {
      try
      {
        return new PM80Scanner();
      }
      catch
      {
        return DummyScanner.Instance;
      }
    }

    /// <inheritdoc/>
    public override void Open()
    {
      if (this.IsOpened)
      {
        return;
      }

      base.Open();

      try
      {
        scanManager = new ScanManager();
        decodeResult = new DecodeResult();

        scanManager.ADecodeAPIDeinit();
        scanManager.ADecodeSetResultType(0);
        scanManager.ADecodeSetTriggerMode(0);

        this.scanBroadcastReceiver = new ScanBroadcastReceiver(this);

        // On API level 33 and above the overloads with a flags argument are used. The same
        // receiver instance is registered once for each of the two actions.
        if ((int)Build.VERSION.SdkInt >= 33)
        {
          Application.Context.RegisterReceiver(
            this.scanBroadcastReceiver,
            new IntentFilter("device.scanner.EVENT"),
            ActivityFlags.FromBackground);
          Application.Context.RegisterReceiver(
            this.scanBroadcastReceiver,
            new IntentFilter("device.common.USERMSG"),
            ActivityFlags.FromBackground);
        }
        else
        {
          Application.Context.RegisterReceiver(
            this.scanBroadcastReceiver,
            new IntentFilter("device.scanner.EVENT"));
          Application.Context.RegisterReceiver(
            this.scanBroadcastReceiver,
            new IntentFilter("device.common.USERMSG"));
        }

        this.OnScannerStatusChanged(ScannerStatus.Ready);
      }
      catch (Java.Lang.Exception e)
      {
        // Only Java exceptions are caught, and the scanner is marked closed again after a failure.
        this.Log.Error("Initialization wasn't successful", e);
        base.Close();
      }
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

      // The receiver is unregistered before the manager is deinitialized, then the static fields
      // are cleared so the next Open builds new ones.
      Application.Context.UnregisterReceiver(this.scanBroadcastReceiver);
      // The manager is set whenever the scanner is opened, since a failed Open leaves it closed.
      scanManager!.ADecodeAPIDeinit();
      scanManager = null;
      decodeResult = null;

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

      // Decoding is switched through this one call, given 1 here and 0 in Disable.
      scanManager!.ADecodeSetDecodeEnable(1);
    }

    /// <inheritdoc/>
    public override void Disable()
    {
      if (!this.IsOpened)
      {
        return;
      }

      base.Disable();
      scanManager!.ADecodeSetDecodeEnable(0);
    }

    /// <summary>
    /// Broadcast receiver for scan results
    /// </summary>
    private class ScanBroadcastReceiver : BroadcastReceiver
    {
      /// <summary>
      /// Non-generic weak reference: Target becomes null once the scanner is collected, and the
      /// null-conditional calls below then do nothing.
      /// </summary>
      private readonly WeakReference scanner;

      public ScanBroadcastReceiver(PM80Scanner scanner)
      {
        this.scanner = new WeakReference(scanner);
      }

      public override void OnReceive(Context? context, Intent? intent)
      {
        string? action = intent?.Action;

        if (action == "device.scanner.EVENT" || action == "device.common.USERMSG")
        {
          Bundle bundle = intent!.Extras;

          // The shared DecodeResult is recycled and refilled on every matching broadcast, before
          // the extras are checked; its string form is what gets reported as the scanned code.
          scanManager!.ADecodeGetResult(decodeResult!.Recycle());
          string decodeResultData = decodeResult.ToString();

          // Only a broadcast whose bundle carries EXTRA_USERMSG as true raises ScanCompleted; a
          // missing bundle or extra counts as false.
          if (bundle?.GetBoolean("EXTRA_USERMSG", false) ?? false)
          {
            var pM80Scanner = this.scanner.Target as PM80Scanner;

            pM80Scanner?.OnScanCompleted(decodeResultData);

            // Comparing with false skips the disable when the scanner has been collected, because
            // a null result is not equal to false.
            if (pM80Scanner?.IsContinuousRead == false)
            {
              pM80Scanner.Disable();
            }
          }
        }
      }
    }
  }
}
