/*
 * Decides which of the injected scanners to use and applies open, close, enable and disable to
 * that chosen set. The set is built lazily once, by StartAsync or GetScanners. Hardware scanners
 * that report IsAvailable are preferred, and camera scanners are taken only when no hardware
 * scanner qualifies. The result, even an empty list, is cached for the manager's lifetime.
 * OpenScanners, CloseScanners, Halt and setting IsEnabled read the cached list directly, so they
 * expect StartAsync or GetScanners to have run first.
 */
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Common.Utils;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataAccess.BarcodeScanner
{
    class BarcodeScannerManager : StartableTaskBase, IBarcodeScannerManager
    {
        #region Ctor fields

        /// <summary>
        /// Only enumerated while the available set is being built.
        /// </summary>
        private readonly IEnumerable<IBarcodeScanner> allScanners;

        #endregion Ctor fields
        #region Fields

        private static readonly ILog log = LogManager.GetLogger(typeof(BarcodeScannerManager));
        /// <summary>
        /// Stays null until SetupAvailableScanners first runs; afterwards it is never rebuilt, so
        /// later availability changes are not picked up.
        /// </summary>
        private List<IBarcodeScanner> availableScanners;
        private bool enabled;

        #endregion Fields
        #region Ctor

        public BarcodeScannerManager(IEnumerable<IBarcodeScanner> allScanners)
        {
            this.allScanners = allScanners;
        }

        #endregion Ctor

        /// <summary>
        /// The flag is stored only after every scanner has been handled; if a scanner throws, the
        /// error is logged and the flag keeps its old value, even though earlier scanners may
        /// already have switched.
        /// </summary>
        public bool IsEnabled
        {
            get { return enabled; }
            set
            {
                try
                {
                    if (value)
                    {
                        EnableScanners();
                    }
                    else
                    {
                        DisableScanners();
                    }
                    enabled = value;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }

        #region StartableTaskBase implementation

        public override Task StartAsync()
        {
            SetupAvailableScanners();
            return Task.CompletedTask;
        }

        public override void Halt()
        {
            CloseScanners();
        }

        #endregion StartableTaskBase implementation
        #region IBarcodeScannerManager implementation

        public void OpenScanners()
        {
            ExecuteForAllScanners(scanner => scanner.Open());
        }

        public void CloseScanners()
        {
            ExecuteForAllScanners(scanner => scanner.Close());
        }

        public IEnumerable<IBarcodeScanner> GetScanners(ScannerTypes scannerType = ScannerTypes.HardwareScanner | ScannerTypes.CameraScanner)
        {
            SetupAvailableScanners();
            // Filters by flag mask: with the default mask both types pass, while a mask of
            // HardwareScanner drops a scanner whose type is CameraScanner because the bitwise AND
            // is 0.
            return availableScanners?.Where(scanner => (scanner.ScannerType & scannerType) != 0);
        }
        #endregion IBarcodeScannerManager implementation

        #region Methods

        #region Private methods

        private void EnableScanners()
        {
            ExecuteForAllScanners(scanner =>
            {
                // Skips scanners that are already enabled, so Enable is only called on a real
                // state change.
                if (!scanner.IsEnabled)
                {
                    scanner.Enable();
                }
            });
        }

        private void DisableScanners()
        {
            ExecuteForAllScanners(scanner =>
            {
                if (scanner.IsEnabled)
                {
                    scanner.Disable();
                }
            });
        }

        private void ExecuteForAllScanners(Action<IBarcodeScanner> action)
        {
            availableScanners.ForEach(action);
        }

        private void SetupAvailableScanners()
        {
            if (availableScanners != null)
            {
                return;
            }
            // Example: with two available hardware scanners and one camera scanner, only the two
            // hardware scanners are kept; with no available hardware scanner, the camera scanner
            // is used instead.
            availableScanners = GetAvailableHardwareScanners();
            if (availableScanners == null || !availableScanners.Any())
            {
                availableScanners = GetAvailableCameraScanners();
            }

            availableScanners = availableScanners ?? new List<IBarcodeScanner>();
        }

        private List<IBarcodeScanner> GetAvailableCameraScanners()
        {
            // Uses HasFlag, so a scanner whose type carries both flags would match both this query
            // and the hardware one.
            return allScanners.Where(scanner => scanner != null && scanner.IsAvailable && scanner.ScannerType.HasFlag(ScannerTypes.CameraScanner)).ToList();
        }

        private List<IBarcodeScanner> GetAvailableHardwareScanners()
        {
            return allScanners.Where(scanner => scanner != null && scanner.IsAvailable && scanner.ScannerType.HasFlag(ScannerTypes.HardwareScanner)).ToList();
        }

        #endregion Private methods

        #endregion Methods
    }
}
