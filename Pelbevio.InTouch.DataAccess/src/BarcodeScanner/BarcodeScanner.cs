/*
 * Provides the shared base for scanners: it holds opened and enabled flags and a logger tagged
 * with the concrete scanner type, and it raises scan and status events through
 * AdvancedEventHandler.PostEvent. Open, Close, Enable and Disable only log and flip their flag.
 * Subclasses override them to add device work and call OnScanCompleted or OnScannerStatusChanged
 * to report results.
 */
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using System;

namespace Pelbevio.InTouch.DataAccess.BarcodeScanner
{
    abstract class BarcodeScanner : IBarcodeScanner
    {
        public abstract bool IsAvailable { get; }
        /// <summary>
        /// Defaults to HardwareScanner; subclasses such as CameraScanner overwrite it in their
        /// constructor.
        /// </summary>
        public ScannerTypes ScannerType { get; protected set; } = ScannerTypes.HardwareScanner;
        protected BarcodeScanner()
        {
            // GetType() returns the derived type, so log entries name the concrete scanner rather
            // than this base class.
            Log = LogManager.GetLogger(GetType());
        }

        public event EventHandler<ValueEventArgs<string>> ScanCompleted;

        public event EventHandler<ValueEventArgs<ScannerStatus>> ScannerStatusChanged;

        public bool IsEnabled { get; protected set; }

        public bool IsContinuousRead { get; set; }
        protected ILog Log { get; }
        /// <summary>
        /// Subclasses read this to skip repeated opens, as CameraScanner does.
        /// </summary>
        protected bool IsOpened { get; set; }

        public virtual void Open()
        {
            Log.Debug("Open scanner");
            SetProperty(value => IsOpened = value, IsOpened, true);
        }

        public virtual void Close()
        {
            Log.Debug("Close scanner");
            SetProperty(value => IsOpened = value, IsOpened, false);
        }

        public virtual void Enable()
        {
            Log.Debug("Enable scanner");
            SetProperty(value => IsEnabled = value, IsEnabled, true);
        }

        public virtual void Disable()
        {
            Log.Debug("Disable scanner");
            SetProperty(value => IsEnabled = value, IsEnabled, false);
        }
        protected void OnScanCompleted(string code)
        {
            AdvancedEventHandler.PostEvent(ScanCompleted, this, new ValueEventArgs<string>(code));
        }

        protected void OnScannerStatusChanged(ScannerStatus status)
        {
            AdvancedEventHandler.PostEvent(ScannerStatusChanged, this, new ValueEventArgs<ScannerStatus>(status));
        }
        /// <summary>
        /// Calls the setter only when the value actually changes, so a repeated Open or Enable
        /// leaves the flag untouched.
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
