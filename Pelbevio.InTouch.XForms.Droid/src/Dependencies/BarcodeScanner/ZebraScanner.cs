/*
 * Drives a Zebra scanner through the EMDK. Open marks the scanner opened and requests an EMDK
 * manager; setup finishes in the OnOpened callback, which gets the default reader, hooks its data
 * and status events and reports Ready. Enable switches the reader on and starts a read, OnData
 * raises ScanCompleted with the joined scan data, and OnStatus restarts reading on idle in
 * continuous mode. Until OnOpened has run, the reader field is null and the null-conditional calls
 * skip it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.Mobile.Contracts;
using Symbol.XamarinEMDK;
using Symbol.XamarinEMDK.Barcode;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies.BarcodeScanner
{
  /// <summary>
  /// Barcode scanner implementation using <see href="https://www.zebra.com/us/en/support-downloads/software/developer-tools/enterprise-mobility-developer-kit-for-android-xamarin.html">Zebra Enterprise Mobility Developer Kit (EMDK)</see>
  /// </summary>
  internal sealed class ZebraScanner : BarcodeScanner, EMDKManager.IEMDKListener
  {
    /// <summary>
    /// Manufacturer of the device
    /// </summary>
    private const string Manufacturer = "Zebra";

    /// <summary>
    /// All three are filled by OnOpened and cleared by OnClosed.
    /// </summary>
    private EMDKManager? emdkManager;
    private BarcodeManager? barcodeManager;
    private Scanner? scanner;

    private ZebraScanner()
    {
    }

    /// <summary>
    /// Gets whether this scanner implementation is supported by the device
    /// </summary>
    public static bool IsScannerAvailable => Build.Manufacturer?.Contains(Manufacturer, StringComparison.OrdinalIgnoreCase) ?? false;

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
        return new ZebraScanner();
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

      // The manager is handed back through the OnOpened callback of this listener.
      EMDKManager.GetEMDKManager(Android.App.Application.Context, this);
    }

    /// <inheritdoc/>
    public override void Close()
    {
      if (!this.IsOpened)
      {
        return;
      }

      // Runs while IsOpened is still set, so a pending read is cancelled.
      this.Disable();

      base.Close();

      // The manager is still null if OnOpened never ran.
      this.emdkManager?.Release();
    }

    /// <inheritdoc/>
    public override void Enable()
    {
      if (!this.IsOpened || this.IsEnabled)
      {
        return;
      }

      base.Enable();

      this.scanner?.Enable();

      try
      {
        // A read is started only when the reader reports itself enabled and has no pending read; a
        // Java exception here is logged as a warning.
        if (this.scanner?.IsEnabled ?? false)
        {
          if (!this.scanner!.IsReadPending)
          {
            this.scanner.Read();
          }
        }
      }
      catch (Java.Lang.Exception e)
      {
        this.Log.Warn("Scanner is already scanning", e);
      }
    }

    /// <inheritdoc/>
    public override void Disable()
    {
      if (!this.IsOpened)
      {
        return;
      }

      base.Disable();

      // A pending read is cancelled before the reader itself is disabled.
      if (this.scanner?.IsReadPending ?? false)
      {
        this.scanner.CancelRead();
      }

      if (this.scanner?.IsEnabled ?? false)
      {
        this.scanner.Disable();
      }
    }

    /// <inheritdoc/>
    public void OnOpened(EMDKManager manager)
    {
      this.emdkManager = manager;

      try
      {
        // get the barcode manager object
        this.barcodeManager = (BarcodeManager)this.emdkManager.GetInstance(EMDKManager.FEATURE_TYPE.Barcode);

        // get the default barcode reader device
        this.scanner = this.barcodeManager.GetDevice(BarcodeManager.DeviceIdentifier.Default);

        // add data and status listeners
        this.scanner.Data += this.OnData;
        this.scanner.Status += this.OnStatus;
        base.Open();
        this.OnScannerStatusChanged(ScannerStatus.Ready);
      }
      catch (Java.Lang.Exception e)
      {
        this.Log.Error("Initialization wasn't successful", e);
      }
    }

    /// <inheritdoc/>
    public void OnClosed()
    {
      // Runs the usual Disable path first, while the fields are still set, then releases the EMDK
      // objects and nulls them so later calls skip them.
      this.Disable();

      this.emdkManager?.Release();
      this.barcodeManager?.Dispose();
      this.scanner?.Disable();
      this.scanner?.Release();
      this.scanner?.Dispose();

      this.emdkManager = null;
      this.barcodeManager = null;
      this.scanner = null;
    }

    /// <inheritdoc/>
    public async void OnData(object sender, Scanner.DataEventArgs dataEventArgs)
    {
      // ScanCompleted is raised once the scan data has been gathered; in single-read mode the
      // scanner is then disabled, so another Enable is needed for the next scan.
      this.OnScanCompleted(await ReadDataAsync(dataEventArgs.P0));

      if (!this.IsContinuousRead)
      {
        this.Disable();
      }
    }

    /// <inheritdoc/>
    public void OnStatus(object sender, Scanner.StatusEventArgs statusEventArgs)
    {
      try
      {
        // Restarts reading each time an enabled reader returns to Idle in continuous mode, which
        // keeps scans coming without another Enable.
        if ((this.scanner?.IsEnabled ?? false) && this.IsContinuousRead &&
            statusEventArgs.P0.State == StatusData.ScannerStates.Idle)
        {
          this.scanner.Read();
        }
      }
      catch (Java.Lang.Exception e)
      {
        this.Log.Error("Scanner is already reading", e);
      }
    }

    private static async Task<string> ReadDataAsync(ScanDataCollection scanDataCollection)
    {
      // The entries are gathered inside DeviceEx.InvokeInBackgroundAsync and joined with no
      // separator; entries "AB" and "12" give "AB12", and an empty collection gives an empty
      // string.
      return await DeviceEx.InvokeInBackgroundAsync(() =>
      {
        IList<ScanDataCollection.ScanData> scanData = scanDataCollection.GetScanData();
        Java.Lang.StringBuilder dataStringBuilder = new Java.Lang.StringBuilder();

        foreach (ScanDataCollection.ScanData data in scanData)
        {
          dataStringBuilder.Append(data.Data);
        }

        return dataStringBuilder.ToString();
      });
    }
  }
}
