using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Com.Honeywell.Aidc;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies.BarcodeScanner
{
  /// <summary>
  /// Barcode scanner implementation using <see href="https://honeywellaidc.github.io/sdkdocs/android_sdkdocs/index.html">Honeywell Automatic Identification &amp; Data Capture sdk</see>
  /// </summary>
  internal sealed class HoneywellScanner : BarcodeScanner, BarcodeReader.IBarcodeListener, BarcodeReader.ITriggerListener, AidcManager.ICreatedCallback
  {
    /// <summary>
    /// Manufacturer of the device
    /// </summary>
    private const string Manufacturer = "Honeywell";

    /// <summary>
    /// AidcManager is created later in Open, so the constructor does nothing that can throw.
    /// </summary>
    private HoneywellScanner()
    {
      // AidcManager is directly created using initial context. So we don't need to take care about DisposalContext (context should live during whole application lifetime)
    }

    /// <summary>
    /// Gets whether this scanner implementation is supported by the device
    /// </summary>
    public static bool IsScannerAvailable => string.Equals(Build.Manufacturer, Manufacturer, StringComparison.OrdinalIgnoreCase);

    /// <inheritdoc/>
    public override bool IsAvailable => IsScannerAvailable;

    /// <summary>
    /// Gets the barcode reader
    /// </summary>
    private BarcodeReader BarcodeReader { get; set; }

    /// <summary>
    /// Tries to create an instance or a dummy implementation
    /// </summary>
    /// <returns>instance</returns>
    public static IBarcodeScanner Create()
    {
      try
      {
        return new HoneywellScanner();
      }
      catch
      {
        // Callers always get a usable IBarcodeScanner, even when construction fails.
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

      try
      {
        // IsOpened is set before the asynchronous manager creation, so a second Open returns early
        // even while OnCreated is pending.
        base.Open();

        // The reader is created in OnCreated when the manager is ready, not here.
        AidcManager.Create(Application.Context, this);
      }
      catch (Exception e)
      {
        this.Log.Error("Scanner could not be opened", e);
      }
    }

    /// <inheritdoc/>
    public override void Close()
    {
      if (!this.IsOpened)
      {
        return;
      }

      try
      {
        // Disable runs before base.Close clears IsOpened, so its IsOpened guard lets it release
        // the reader.
        this.Disable();

        base.Close();

        // BarcodeReader is null when OnCreated found no scanner or has not run yet.
        this.BarcodeReader?.RemoveBarcodeListener(this);
        this.BarcodeReader?.RemoveTriggerListener(this);
      }
      catch (Exception e)
      {
        this.Log.Error("Scanner could not be closed", e);
      }
    }

    /// <inheritdoc/>
    public override void Enable()
    {
      if (!this.IsOpened || this.IsEnabled)
      {
        return;
      }

      try
      { 
        base.Enable();

        // Claim takes the reader for this app; it is given back by Release in Disable.
        this.BarcodeReader?.Claim();
      }
      catch (Exception e)
      {
        this.Log.Error("Scanner could not be enabled", e);
      }
    }

    /// <inheritdoc/>
    public override void Disable()
    {
      if (!this.IsOpened)
      {
        return;
      }

      try
      {
        base.Disable();

        // Disable does not check IsEnabled, so Release may run when the reader was never claimed.
        this.BarcodeReader?.Release();
      }
      catch (Exception e)
      {
        this.Log.Error("Scanner could not be disabled", e);
      }
    }

    /// <inheritdoc/>
    public void OnBarcodeEvent(BarcodeReadEvent args)
    {
      try
      {
        this.OnScanCompleted(args.BarcodeData);
      }
      catch (Exception e)
      {
        this.Log.Error("Scan event could not be handled", e);
      }
    }

    /// <inheritdoc/>
    public void OnFailureEvent(BarcodeFailureEvent args)
    {
    }

    /// <inheritdoc/>
    public void OnTriggerEvent(TriggerStateChangeEvent args)
    {
      try
      {
        // Aim, light and decode all follow the trigger state, so releasing the trigger stops all
        // three.
        this.BarcodeReader?.Aim(args.State);
        this.BarcodeReader?.Light(args.State);
        this.BarcodeReader?.Decode(args.State);
      }
      catch (Exception e)
      {
        this.Log.Error("Trigger event could not be handled", e);
      }
    }

    /// <inheritdoc/>
    public void OnCreated(AidcManager aidcManager)
    {
      // Only the first listed device is used; a null manager or an empty list leaves the name
      // null.
      string name = aidcManager?.ListBarcodeDevices()?.FirstOrDefault()?.Name;

      if (string.IsNullOrWhiteSpace(name))
      {
        this.Log.Warn("No scanner found.");
      }
      else
      {
        // Listeners and properties are only set up when a device name was found, so Ready is not
        // reported otherwise.
        this.BarcodeReader = aidcManager.CreateBarcodeReader(name);

        // register bar code event listener
        this.BarcodeReader.AddBarcodeListener(this);

        // set the trigger mode to client control
        this.BarcodeReader.SetProperty("TRIG_CONTROL_MODE", "clientControl");

        // register for trigger events
        this.BarcodeReader.AddTriggerListener(this);

        // Code 39 reads are limited to 43 characters, and bad-read notifications are turned off.
        Dictionary<string, Java.Lang.Object> properties = new Dictionary<string, Java.Lang.Object>
        {
            // set decoders
            { "DEC_CODE128_ENABLED", true },
            { "DEC_GS1_128_ENABLED", true },
            { "DEC_QR_ENABLED", true },
            { "DEC_CODE39_ENABLED", true },
            { "DEC_CODE39_BASE32_ENABLED", true },
            { "DEC_CODE39_FULL_ASCII_ENABLED", true },
            { "DEC_DATAMATRIX_ENABLED", true },
            { "DEC_UPCA_ENABLE", true },
            { "DEC_EAN13_ENABLED", true },
            { "DEC_AZTEC_ENABLED", true },
            { "DEC_CODABAR_ENABLED", true },
            { "DEC_I25_ENABLED", true },
            { "DEC_PDF417_ENABLED", true },
            { "DEC_HK25_ENABLED", true },
            { "DEC_CODE11_ENABLED", true },

            // set other decode properties
            { "DEC_CODE39_MAX_LENGTH", new Java.Lang.Integer(43) },
            { "DEC_WINDOW_MODE", true },
            { "NTF_BAD_READ_ENABLED", false },
        };

        this.BarcodeReader.SetProperties(properties);

        // Enable may have run before the reader existed, so claim it now.
        if (this.IsEnabled)
        {
          this.BarcodeReader.Claim();
        }

        // Ready is only reported once the reader is fully configured.
        this.OnScannerStatusChanged(ScannerStatus.Ready);
      }
    }
  }
}
