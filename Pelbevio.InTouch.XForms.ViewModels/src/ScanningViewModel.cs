using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Essentials;
using SscS = Pelbevio.InTouch.InTouchService.Contracts.DataModel.ISscc;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    ///     This class represents a scanning view model.
    /// </summary>
    /// <seealso cref="Pelbevio.InTouch.XForms.ViewModels.ViewModels.ConnectionAwareViewModel" />
    /// <seealso cref="Pelbevio.InTouch.XForms.Contracts.Interfaces.IScanningViewModel" />
    public class ScanningViewModel : ConnectionAwareViewModel, IScanningViewModel
    {
        /// <summary>
        ///     The recent code
        /// </summary>
        private string recentCode;

        /// <summary>
        ///     The is any tour active
        /// </summary>
        private bool isAnyTourActive;

        /// <summary>
        ///     The is scanning
        /// </summary>
        private bool isScanning = true;

        /// <summary>
        ///     The is analysing
        /// </summary>
        private bool isAnalyzing = true;

        /// <summary>
        ///     The is torch on
        /// </summary>
        private bool isTorchOn;

        /// <summary>
        ///     The same code in a short time ready
        /// </summary>
        private bool sameCodeInShortTimeReady = true;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ScanningViewModel" /> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public ScanningViewModel(IViewModelContext viewModelContext) : base(viewModelContext)
        {
            Title = Strings.Menu_Scanning;
            CloseCommand = new CustomCommand(CloseAsync);
            ToggleTorchCommand = new CustomCommand(ToggleTorchAsync);
            NavigateToLastSscc = new CustomCommand(ExecuteNavigateToLastSsccAsync, () => IsShowActive);
        }

        /// <summary>
        ///     Gets the close command.
        /// </summary>
        /// <value>
        ///     The close command.
        /// </value>
        public ICustomCommand CloseCommand { get; }

        /// <summary>
        ///     Gets the toggle torch command.
        /// </summary>
        /// <value>
        ///     The toggle torch command.
        /// </value>
        public ICustomCommand ToggleTorchCommand { get; }

        public ICustomCommand NavigateToLastSscc { get; }

        /// <summary>
        ///     Gets a value indicating whether this instance is torch on.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is torch on; otherwise, <c>false</c>.
        /// </value>
        public bool IsTorchOn
        {
            get => isTorchOn;
            private set => SetValue(ref isTorchOn, value);
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is any tour active.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is any tour active; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowActive
        {
            get => isAnyTourActive;
            private set => SetValue(ref isAnyTourActive, value);
        }

        public bool IsScanning
        {
            get => isScanning;
            private set => SetValue(ref isScanning, value);
        }

        public bool IsAnalyzing
        {
            get => isAnalyzing;
            private set => SetValue(ref isAnalyzing, value);
        }

        /// <summary>
        ///     Scans the code.
        /// </summary>
        /// <param name="code">The code.</param>
        public void ScanCode(string code)
        {
            // A code is forwarded only when it differs from the last forwarded one, so the same
            // barcode seen on consecutive camera frames is dropped until another code is read or
            // the recent code is reset.
            if (sameCodeInShortTimeReady && recentCode != code)
            {
                // The flag is cleared around the synchronous scanner call, so a scan arriving
                // while the flag is false is ignored as a repeat.
                sameCodeInShortTimeReady = false;
                recentCode = code;

                // The flag is restored after forwarding, even when the scanner throws.
                try
                {
                    ViewModelContext.CameraScanner.ScanCode(code);
                }
                finally
                {
                    sameCodeInShortTimeReady = true;
                }
            }
            else
            {
                Log.Warn("The same code scanned after short time - ignored " + code);
                // ignore the same code in a short time
            }
        }

        /// <summary>
        /// Clearing the recent code lets the same barcode be accepted again on its next read.
        /// </summary>
        public void ResetRecentCode()
        {
            recentCode = string.Empty;
        }

        /// <summary>
        ///     Called when this instance is show.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();

            IsAnalyzing = true;
            IsScanning = true;
            // Resetting on each show lets the first scan after returning to the screen be the same
            // code as the last one before leaving.
            recentCode = string.Empty;
            // Clearing the last SSCC disables the jump command until the next refresh finds a
            // newly scanned one.
            ViewModelContext.BarcodeCollector.LastSscc = null;
        }

        public override void OnHide()
        {
            // The connection scanning state is dropped before the base hide runs.
            ViewModelContext.BarcodeCollector.RemoveState(Pelbevio.Mobile.Contracts.ScanningStates.Connection);
            base.OnHide();
        }

        /// <summary>
        ///     Refresh view model as an asynchronous operation.
        /// </summary>
        protected override async Task RefreshViewModelAsync()
        {
            // The jump command is enabled only while a last scanned SSCC exists.
            IsShowActive = ViewModelContext.BarcodeCollector.LastSscc != null;

            // Can-execute listeners are bound UI handlers, so the change is raised on the main
            // thread.
            await DeviceEx.InvokeOnMainThreadAsync(() => { NavigateToLastSscc.ChangeCanExecute(); });
        }

        /// <summary>
        ///     Toggles the torch asynchronous.
        /// </summary>
        private async Task ToggleTorchAsync()
        {
            // The flag flips before the flashlight call; if that call throws, the flag no longer
            // matches the real torch state.
            IsTorchOn = !IsTorchOn;

            if (IsTorchOn)
            {
                await Flashlight.TurnOnAsync();
            }
            else
            {
                await Flashlight.TurnOffAsync();
            }
        }

        private async Task ExecuteNavigateToLastSsccAsync()
        {
            var sscc = ViewModelContext.BarcodeCollector.LastSscc;
            // The last SSCC is read again here, because it may have been cleared since can-execute
            // was evaluated.
            if (sscc != null)
            {
                await ViewModelContext.NavigationService.StopWithSsccAsync(sscc.Position.Station, sscc.Code);
            }
        }

        /// <summary>
        ///     Closes as an asynchronous operation.
        /// </summary>
        private async Task CloseAsync()
        {
            // Analysis and scanning are stopped before navigating back, so no frame is handled
            // during the transition.
            IsAnalyzing = false;
            IsScanning  = false;
            await ViewModelContext.NavigationService.BackAsync();
        }
    }
}
