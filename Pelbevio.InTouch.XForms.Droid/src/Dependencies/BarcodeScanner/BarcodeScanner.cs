using System;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies.BarcodeScanner
{
  /// <summary>
  /// Base class for barcode scanners
  /// </summary>
  public abstract class BarcodeScanner : Java.Lang.Object, IBarcodeScanner
  {
    /// <summary>
    /// default constructor
    /// </summary>
    protected BarcodeScanner()
    {
      // The logger is keyed on the runtime type, so entries name the concrete scanner and not this
      // base class.
      this.Log = LogManager.GetLogger(this.GetType());
      // Every scanner here defaults to on-device; subclasses may change this through the protected
      // setter.
      this.ScannerType = ScannerTypes.OnDevice;
    }

    /// <inheritdoc/>
    public event EventHandler<ValueEventArgs<string>>? ScanCompleted;

    /// <inheritdoc/>
    public event EventHandler<ValueEventArgs<ScannerStatus>>? ScannerStatusChanged;

    /// <inheritdoc/>
    public ScannerTypes ScannerType { get; protected set; }

    /// <inheritdoc/>
    public abstract bool IsAvailable { get; }

    /// <inheritdoc/>
    public bool IsEnabled { get; protected set; }

    /// <inheritdoc/>
    public bool IsContinuousRead { get; set; }

    /// <summary>
    /// Gets a value indicating whether the scanner is opened
    /// </summary>
    protected bool IsOpened { get; set; }

    /// <summary>
    /// Logger instance
    /// </summary>
    protected ILog Log { get; }

    /// <inheritdoc/>
    public virtual void Open()
    {
      // The base methods only flip the flag; subclasses guard, call these, then drive the device.
      SetProperty(v => this.IsOpened = v, this.IsOpened, true);
    }

    /// <inheritdoc/>
    public virtual void Close()
    {
      SetProperty(v => this.IsOpened = v, this.IsOpened, false);
    }

    /// <inheritdoc/>
    public virtual void Enable()
    {
      SetProperty(v => this.IsEnabled = v, this.IsEnabled, true);
    }

    /// <inheritdoc/>
    public virtual void Disable()
    {
      SetProperty(v => this.IsEnabled = v, this.IsEnabled, false);
    }

    /// <summary>
    /// Triggers the <see cref="ScanCompleted"/> event
    /// </summary>
    /// <param name="code">scanned code</param>
    protected void OnScanCompleted(string code)
    {
      // Events are posted through AdvancedEventHandler rather than raised inline, so subscribers
      // may run after this call returns.
      AdvancedEventHandler.PostEvent(this.ScanCompleted, this, new ValueEventArgs<string>(code));
    }

    /// <summary>
    /// Triggers the <see cref="ScannerStatusChanged"/> event
    /// </summary>
    /// <param name="status">scanner status</param>
    protected void OnScannerStatusChanged(ScannerStatus status)
    {
      AdvancedEventHandler.PostEvent(this.ScannerStatusChanged, this, new ValueEventArgs<ScannerStatus>(status));
    }

    /// <summary>
    /// The setter runs only when the value changes, so repeated Open or Enable calls cause no extra
    /// writes.
    /// </summary>
    private static void SetProperty(Action<bool> property, bool oldValue, bool newValue)
    {
      if (oldValue != newValue)
      {
        property(newValue);
      }
    }
  }
}
