// Stand-in for Honeywell's AIDC SDK (a device not present here): one internal imager. BarcodeReader.Scan is
// a trigger pull on the device with a code in front of it; with client trigger control the app must switch
// decoding on in its trigger listener for the read to be delivered.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Com.Honeywell.Aidc
{
    public sealed class BarcodeReaderInfo : Java.Lang.Object
    {
        internal BarcodeReaderInfo(string name) => Name = name;
        public string Name { get; }
    }

    public sealed class AidcManager : Java.Lang.Object
    {
        public interface ICreatedCallback
        {
            void OnCreated(AidcManager aidcManager);
        }

        public static void Create(Context context, ICreatedCallback callback) => new Handler(Looper.MainLooper).Post(() => callback.OnCreated(new AidcManager()));

        /// <summary>
        /// This stub always lists one fixed imager, whereas the SDK lists the readers the device
        /// actually has.
        /// </summary>
        public IList<BarcodeReaderInfo> ListBarcodeDevices() => new List<BarcodeReaderInfo> { new BarcodeReaderInfo("dcs.scanner.imager") };

        public BarcodeReader CreateBarcodeReader(string name) => new BarcodeReader(name);
    }

    public sealed class BarcodeReadEvent : Java.Lang.Object
    {
        internal BarcodeReadEvent(string data) => BarcodeData = data;
        public string BarcodeData { get; }
    }

    public sealed class BarcodeFailureEvent : Java.Lang.Object
    {
    }

    public sealed class TriggerStateChangeEvent : Java.Lang.Object
    {
        internal TriggerStateChangeEvent(bool state) => State = state;
        public bool State { get; }
    }

    public class ScannerNotClaimedException : Java.Lang.Exception
    {
        public ScannerNotClaimedException(string message) : base(message) { }
    }

    public sealed class BarcodeReader : Java.Lang.Object
    {
        private static readonly List<BarcodeReader> Readers = new List<BarcodeReader>();
        private readonly List<IBarcodeListener> barcodeListeners = new List<IBarcodeListener>();
        private readonly List<ITriggerListener> triggerListeners = new List<ITriggerListener>();
        // A reader is the process's that made it: the device frees its claim when that process ends.
        private readonly Context process = Android.App.Application.Context;
        private bool claimed;
        private bool decoding;

        internal BarcodeReader(string name)
        {
            Name = name;
            lock (Readers)
                Readers.Add(this);
        }

        public interface IBarcodeListener
        {
            void OnBarcodeEvent(BarcodeReadEvent e);
            void OnFailureEvent(BarcodeFailureEvent e);
        }

        public interface ITriggerListener
        {
            void OnTriggerEvent(TriggerStateChangeEvent e);
        }

        public string Name { get; }
        public IDictionary<string, Java.Lang.Object> Properties { get; } = new Dictionary<string, Java.Lang.Object>();

        public void AddBarcodeListener(IBarcodeListener listener) => barcodeListeners.Add(listener);
        public void RemoveBarcodeListener(IBarcodeListener listener) => barcodeListeners.Remove(listener);
        public void AddTriggerListener(ITriggerListener listener) => triggerListeners.Add(listener);
        public void RemoveTriggerListener(ITriggerListener listener) => triggerListeners.Remove(listener);
        public void SetProperty(string name, string value) => Properties[name] = value;

        public void SetProperties(IDictionary<string, Java.Lang.Object> properties)
        {
            foreach (var pair in properties)
                Properties[pair.Key] = pair.Value;
        }

        /// <summary>
        /// Claim here only sets a flag and never fails; the SDK throws ScannerUnavailableException
        /// when the scanner cannot be claimed.
        /// </summary>
        public void Claim() => claimed = true;

        public void Release()
        {
            claimed = false;
            decoding = false;
        }

        /// <summary>
        /// Aim and Light only check the claim here; on the device they switch the aimer and the
        /// illumination on or off.
        /// </summary>
        public void Aim(bool on) => Claimed();
        public void Light(bool on) => Claimed();

        public void Decode(bool on)
        {
            Claimed();
            decoding = on;
        }

        /// <summary>Pulls the trigger of the claimed reader over the code; true if a read was delivered.</summary>
        public static bool Scan(string data)
        {
            BarcodeReader reader;
            lock (Readers)
                reader = Readers.LastOrDefault(r => r.claimed && r.process == Android.App.Application.Context);
            if (reader == null)
                return false;
            bool clientControl = reader.Properties.TryGetValue("TRIG_CONTROL_MODE", out var mode) && mode?.ToString() == "clientControl";
            reader.Trigger(true);
            bool read = (reader.decoding || !clientControl) && reader.barcodeListeners.Count > 0;
            if (read)
                reader.barcodeListeners.ToList().ForEach(l => l.OnBarcodeEvent(new BarcodeReadEvent(data)));
            reader.Trigger(false);
            return read;
        }

        private void Trigger(bool pressed) => triggerListeners.ToList().ForEach(l => l.OnTriggerEvent(new TriggerStateChangeEvent(pressed)));

        private void Claimed()
        {
            if (!claimed)
                throw new ScannerNotClaimedException("The scanner is not claimed.");
        }
    }
}
