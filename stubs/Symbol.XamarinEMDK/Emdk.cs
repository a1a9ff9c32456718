// Stand-in for Zebra's EMDK (a device not present here): one default scanner. Scanner.Scan is a code read
// by the scanner that has a read pending (the app asks for each read with Read).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Symbol.XamarinEMDK.Barcode;

namespace Symbol.XamarinEMDK
{
    public sealed class EMDKResults : Java.Lang.Object
    {
        public bool Success => true;
    }

    public sealed class EMDKManager : Java.Lang.Object
    {
        private bool released;

        public interface IEMDKListener
        {
            void OnOpened(EMDKManager manager);
            void OnClosed();
        }

        public enum FEATURE_TYPE
        {
            Barcode,
        }

        public static EMDKResults GetEMDKManager(Context context, IEMDKListener listener)
        {
            new Handler(Looper.MainLooper).Post(() => listener.OnOpened(new EMDKManager()));
            return new EMDKResults();
        }

        public Java.Lang.Object GetInstance(FEATURE_TYPE feature) =>
            released ? throw new Java.Lang.Exception("EMDKManager is released") : new BarcodeManager();

        public void Release() => released = true;
    }
}

namespace Symbol.XamarinEMDK.Barcode
{
    public class ScannerException : Java.Lang.Exception
    {
        public ScannerException(string message) : base(message) { }
    }

    public sealed class BarcodeManager : Java.Lang.Object
    {
        public enum DeviceIdentifier
        {
            Default,
        }

        public Scanner GetDevice(DeviceIdentifier identifier) => new Scanner();
    }

    public sealed class StatusData : Java.Lang.Object
    {
        internal StatusData(ScannerStates state) => State = state;

        public ScannerStates State { get; }

        public enum ScannerStates
        {
            Idle,
            Waiting,
            Scanning,
            Disabled,
            Error,
        }
    }

    public sealed class ScanDataCollection : Java.Lang.Object
    {
        private readonly List<ScanData> data;

        internal ScanDataCollection(string code) => data = new List<ScanData> { new ScanData(code) };

        public IList<ScanData> GetScanData() => data;

        public sealed class ScanData : Java.Lang.Object
        {
            internal ScanData(string data) => Data = data;
            public string Data { get; }
        }
    }

    public sealed class Scanner : Java.Lang.Object
    {
        private static readonly List<Scanner> Scanners = new List<Scanner>();

        internal Scanner()
        {
            lock (Scanners)
                Scanners.Add(this);
        }

        public event EventHandler<DataEventArgs> Data;
        public event EventHandler<StatusEventArgs> Status;

        public bool IsEnabled { get; private set; }
        public bool IsReadPending { get; private set; }

        public void Enable()
        {
            IsEnabled = true;
            Raise(StatusData.ScannerStates.Idle);
        }

        public void Disable()
        {
            IsEnabled = false;
            IsReadPending = false;
            Raise(StatusData.ScannerStates.Disabled);
        }

        public void Read()
        {
            if (!IsEnabled)
                throw new ScannerException("The scanner is not enabled.");
            if (IsReadPending)
                throw new ScannerException("A read is already pending.");
            IsReadPending = true;
            Raise(StatusData.ScannerStates.Waiting);
        }

        public void CancelRead()
        {
            IsReadPending = false;
            Raise(StatusData.ScannerStates.Idle);
        }

        public void Release()
        {
            IsEnabled = false;
            IsReadPending = false;
            lock (Scanners)
                Scanners.Remove(this);
        }

        /// <summary>Reads the code with the scanner that has a read pending; true if one had.</summary>
        public static bool Scan(string code)
        {
            Scanner scanner;
            lock (Scanners)
                scanner = Scanners.LastOrDefault(s => s.IsReadPending);
            if (scanner == null)
                return false;
            scanner.IsReadPending = false;
            scanner.Raise(StatusData.ScannerStates.Scanning);
            scanner.Data?.Invoke(scanner, new DataEventArgs(new ScanDataCollection(code)));
            scanner.Raise(StatusData.ScannerStates.Idle);
            return true;
        }

        /// <summary>
        /// Status and Data handlers run synchronously on the thread that called Enable, Read,
        /// CancelRead or Scan. Zebra's EMDK delivers these callbacks on a background thread, so app
        /// code that updates the UI from them is not exercised here for thread marshalling.
        /// </summary>
        private void Raise(StatusData.ScannerStates state) => Status?.Invoke(this, new StatusEventArgs(new StatusData(state)));

        public sealed class DataEventArgs : EventArgs
        {
            internal DataEventArgs(ScanDataCollection p0) => P0 = p0;
            public ScanDataCollection P0 { get; }
        }

        public sealed class StatusEventArgs : EventArgs
        {
            internal StatusEventArgs(StatusData p0) => P0 = p0;
            public StatusData P0 { get; }
        }
    }
}
