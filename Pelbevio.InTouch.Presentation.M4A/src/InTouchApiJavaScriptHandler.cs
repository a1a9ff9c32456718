namespace Pelbevio.InTouch.Presentation.M4A
{
    using System;
    using System.Reflection;
    using System.Web;

    using Android.Graphics;
    using Android.Webkit;

    using Java.Interop;

    using Pelbevio.InTouch.Contracts.DataAccess;
    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.Presentation.M4A.Activities;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    using ZXing;

    /// <summary>
    /// The report page's bridge (window.InTouchApi): the page keeps its values, pictures, signatures and barcodes in
    /// the report's storage through it, asks the activity for the camera, the signature control and the barcode
    /// scanner, and sends the report. What the activity brings back is stored and shown on the page through the
    /// page's functions setValue(id, value) and setImage(id, path).
    /// </summary>
    public class InTouchApiJavaScriptHandler : Java.Lang.Object
    {
        /// <summary>
        /// Logging
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly ReportActivity activity;

        private readonly WebView webView;

        private IReportStorage storage;

        /// <summary>
        /// The field that asked for a picture last; a picture from the gallery goes there.
        /// </summary>
        private string pictureId;

        /// <summary>
        /// The code the scanner read last, until the user takes it (OK) or drops it (Cancel).
        /// </summary>
        private string scannedCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="InTouchApiJavaScriptHandler"/> class.
        /// </summary>
        /// <param name="activity">The report activity.</param>
        /// <param name="webView">The view of the report page.</param>
        public InTouchApiJavaScriptHandler(ReportActivity activity, WebView webView)
        {
            this.activity = activity;
            this.webView = webView;
        }

        /// <summary>
        /// Occurs when the page asks to send the report.
        /// </summary>
        public event EventHandler SendRequest;

        public void SetStorage(IReportStorage reportStorage)
        {
            this.storage = reportStorage;
        }

        [JavascriptInterface]
        [Export("loadValue")]
        public string LoadValue(string id)
        {
            return this.storage?.LoadValue(id);
        }

        [JavascriptInterface]
        [Export("saveValue")]
        public void SaveValue(string id, string value)
        {
            this.storage?.SaveValue(id, value, ReportValueType.String);
        }

        [JavascriptInterface]
        [Export("takePicture")]
        public void TakePicture(string id)
        {
            this.pictureId = id;
            var path = this.storage.GetImageOutput(id);
            this.activity.RunOnUiThread(() => this.activity.TakeSinglePicture(id, path));
        }

        [JavascriptInterface]
        [Export("showSignature")]
        public void ShowSignature(string id)
        {
            this.activity.ShowSignatureControl(id, this.LoadImage(id));
        }

        [JavascriptInterface]
        [Export("scanBarcode")]
        public void ScanBarcode(string id, string title, string message)
        {
            this.scannedCode = null;
            this.activity.ShowBarcodeControl(id, title, message, null, false);
        }

        [JavascriptInterface]
        [Export("save")]
        public void Save()
        {
            this.SaveAll();
        }

        [JavascriptInterface]
        [Export("send")]
        public void Send()
        {
            this.SaveAll();
            this.activity.RunOnUiThread(() => this.SendRequest?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// The camera wrote the field's picture to the path.
        /// </summary>
        public void HandleCameraFile(string id, string path)
        {
            this.log.DebugFormat("HandleCameraFile {0} {1}", id, path);
            this.storage.SaveValue(id, path, ReportValueType.Image);
            this.CallPage("setImage", id, path);
        }

        /// <summary>
        /// The picture picked from the gallery (its path) goes to the field that asked for a picture last.
        /// </summary>
        public void HandleGalleryFile(string uri)
        {
            this.HandleCameraFile(this.pictureId, uri);
        }

        /// <summary>
        /// A code read (result), or the scanner's OK (ok) or Cancel: OK takes the code read last into the field.
        /// </summary>
        public void HandleBarcode(string id, Result result, bool ok)
        {
            if (result != null)
            {
                this.scannedCode = result.Text;
                this.activity.ShowBarcodeControl(id, null, null, this.scannedCode, true);
                return;
            }

            this.activity.CloseScanner();
            if (ok && this.scannedCode != null)
            {
                this.storage.SaveBarcodeAsync(id, this.scannedCode);
                this.CallPage("setValue", id, this.scannedCode);
            }

            this.scannedCode = null;
        }

        public void SaveAll()
        {
            this.storage?.Save();
        }

        public void ClearSignture(string id)
        {
            this.storage.RemoveImageAsync(id);
            this.CallPage("setImage", id, null);
        }

        /// <summary>
        /// The path of the field's image, or null.
        /// </summary>
        public string LoadImage(string id)
        {
            return this.storage?.LoadValue(id);
        }

        /// <summary>
        /// Stores the signature as JPEG (the storage names the report's pictures .jpeg) and shows it on the page.
        /// </summary>
        public async void SaveSignture(string id, Bitmap bitmap)
        {
            using (bitmap)
            {
                var path = await this.storage.SaveImageAsync(id, stream => bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream));
                this.CallPage("setImage", id, path);
            }
        }

        private void CallPage(string function, string id, string value)
        {
            var script = string.Format("{0}({1}, {2})", function, HttpUtility.JavaScriptStringEncode(id, true), HttpUtility.JavaScriptStringEncode(value, true));
            this.activity.RunOnUiThread(() => this.webView.EvaluateJavascript(script, null));
        }
    }
}
