/*
 * Hosts a report form rendered in a WebView and bridges it to native features. Page scripts reach
 * InTouchApiJavaScriptHandler under the name InTouchApi, and this activity answers with the
 * camera, a signature pad overlay and a continuous barcode scanner. LoadPage hands the report
 * storage to the bridge, marks the page as loaded and navigates to the page. Before the camera is
 * launched, the WebView scroll position is saved in InTouchWebViewClient, and it is restored when
 * a result or file comes back. A photo that arrives before LoadPage is kept in pendingPhoto and
 * delivered there, and this and the other request state survive recreation through the instance
 * state bundle.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Java.IO;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using Pelbevio.Mobile.Forms.UI;
using ZXing;
using ZXing.Mobile;
using Android.Net;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    [Activity(Label = "@string/ReportActivity_Label")]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(ReportPresenter))]
    public class ReportActivity : GpsConnectionActionBarActivity, IReportInteraction, ILocalStringProvider
    {
        private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const int ReportCameraRequest = 20150402;
        /// <summary>
        /// Incremented before each camera launch, so only the result of the most recent request
        /// matches in OnActivityResult; older or foreign request codes are passed to the base
        /// class.
        /// </summary>
        private int lastPhotoRequestCode = ReportCameraRequest;
        public event EventHandler<FunctionsDialogEventArgs> SendReportRequest;
        public event EventHandler<string> TakePictureRequest;

        private SignatureView signatureView;
        private WebView webView;
        private View clearButton;
        private View saveButton;
        private InTouchApiJavaScriptHandler inTouchApiJavaScriptHandler;
        private string currentSignId;
        private string lastOutputPath;
        private bool pageLoaded;
        /// <summary>
        /// Holds a photo path that arrived before LoadPage ran; LoadPage delivers it and then
        /// clears it.
        /// </summary>
        private string pendingPhoto;
        private InTouchWebViewClient webViewClient;
        private BarcodeScanner scanner;

        public void LoadPage(string loadUrl, IReportStorage reportStorage)
        {
            log.DebugFormat("LoadPage loadUrl = {0}", loadUrl);
            inTouchApiJavaScriptHandler.SetStorage(reportStorage);
            Title = reportStorage.ReportDisplayName;
            pageLoaded = true;

            // pageLoaded is already true at this point, so HandlePhoto delivers the deferred photo
            // to the bridge instead of deferring it again.
            if(pendingPhoto != null)
            {
                log.DebugFormat("LoadPage loadUrl = {0} pendingPhoto {1}",loadUrl, pendingPhoto);
                HandlePhoto(pendingPhoto);
                pendingPhoto = null;
            }


            webView.LoadUrl(loadUrl);
        }

        public void HandleCameraData(string id, string outPath)
        {
            inTouchApiJavaScriptHandler.HandleCameraFile(id, outPath);
        }

        public void TakeSinglePicture(string id, string filePath)
        {
            currentSignId = id;
            Intent takePictureIntent = new Intent("android.media.action.IMAGE_CAPTURE");

            // ExtraOutput tells the camera app to write the full image to filePath, which is why
            // OnActivityResult reads lastOutputPath instead of the returned Intent.
            Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(filePath));
            takePictureIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, uri);

            lastOutputPath = filePath;
            // Saves the scroll position now so it can be restored when the camera returns or is
            // cancelled.
            webViewClient.SavePos();
            lastPhotoRequestCode++;
            log.DebugFormat("TakeSinglePicture code:{0} path:{1}", lastPhotoRequestCode, lastOutputPath);
            StartActivityForResult(takePictureIntent, lastPhotoRequestCode);
        }


        public void HandleGalleryFile(string uri)
        {
            webViewClient.RestorePos();
            inTouchApiJavaScriptHandler.HandleGalleryFile(uri);
        }

        public override void OnBackPressed()
        {
            // While the signature overlay is shown, Back only closes it, without saving, instead
            // of leaving the activity.
            if (signatureView.Visibility == ViewStates.Visible)
            {
                HideSignatureControl();
                return;
            }
            base.OnBackPressed();
        }

        public void ShowSignatureControl(string signId, string path)
        {
            // The view changes are posted to the UI thread so the method can be invoked from any
            // thread; the WebView is made invisible rather than gone, so it keeps its layout.
            RunOnUiThread(() => 
            {
                saveButton.Visibility = clearButton.Visibility = signatureView.Visibility = ViewStates.Visible;
                webView.Visibility = ViewStates.Invisible;
                currentSignId = signId;
                SetSignatureBitmap(path);
            });
        }

        public void ShowBarcodeControl(string signId, string title, string message, string code, bool okEnabled)
        {
            RunOnUiThread(() =>
            {

                currentSignId = signId;
                // The scanner is built once and then reused, and later calls only update its
                // texts. Its callbacks read currentSignId when they fire, so they report against
                // the latest requested id: a scan passes the result with false, Cancel passes null
                // with false, and OK passes null with true.
                if (scanner == null)
                {


                    scanner = new BarcodeScanner(this);
                    scanner.UpdateView(title, message, code, okEnabled);
                    scanner.ScanContinuously(OnScanResult);
                    scanner.CancelPressed += (object sender, EventArgs args) => { inTouchApiJavaScriptHandler.HandleBarcode(currentSignId, null, false); };
                    scanner.OkPressed += (object sender, EventArgs args) => { inTouchApiJavaScriptHandler.HandleBarcode(currentSignId, null, true); };
                }
                else
                {
                    scanner.UpdateView(title, message, code, okEnabled);
                }
            });
        }

        public void CloseRequest()
        {
            CloseScanner();
            Finish();
        }

        public void CloseScanner()
        {
            // Dropping the reference makes the next ShowBarcodeControl create a fresh scanner.
            scanner?.Cancel();
            scanner = null;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            Log.DebugFormat("OnActivityResult requestCode:{0} resultCode:{1} lastPhotoRequestCode:{2}", requestCode, resultCode, lastPhotoRequestCode);
            if (requestCode != lastPhotoRequestCode)
            {
                base.OnActivityResult(requestCode, resultCode, data);
                webViewClient.RestorePos();
                return;
            }
            // A cancelled or failed capture leaves the page untouched, apart from restoring the
            // scroll position.
            if(resultCode != Android.App.Result.Ok)
            {
                webViewClient.RestorePos();
                return;
            }

            HandlePhoto(lastOutputPath);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Initializes the ZXing mobile scanner with the application before any BarcodeScanner
            // in this activity is built.
            MobileBarcodeScanner.Initialize(Application);
            int lastPos = 0;
            // On recreation, the request state is restored before the views exist; the keys must
            // match those written in OnSaveInstanceState, and lastPos is handed to the new
            // InTouchWebViewClient.
            if (bundle != null)
            {
                currentSignId = bundle.GetString("currentSignId");
                lastOutputPath = bundle.GetString("lastOutputPath");
                lastPhotoRequestCode = bundle.GetInt("lastPhotoRequestCode");
                lastPos = bundle.GetInt("lastPos");
                pendingPhoto = bundle.GetString("pendingPhoto");
            }

            SetContentView(Common.Resource.Layout.Report);                    
            webView = FindViewById<WebView>(Common.Resource.Id.Report_WebView);
            signatureView = FindViewById<SignatureView>(Common.Resource.Id.Report_SignatureView);
            clearButton = FindViewById<View>(Common.Resource.Id.Report_Clear);
            saveButton = FindViewById<View>(Common.Resource.Id.Report_Save);
            clearButton.Click += ClearSignature;
            saveButton.Click += SaveSignature;
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.SetWebChromeClient(new InTouchWebChromeClient());
            webViewClient = new InTouchWebViewClient(webView, lastPos);
            webView.SetWebViewClient(webViewClient);
            inTouchApiJavaScriptHandler = new InTouchApiJavaScriptHandler(this, webView);
            inTouchApiJavaScriptHandler.SendRequest += SendRequestEvent;
            // InTouchApi is the global name that page scripts use to reach the bridge; send
            // requests from the bridge are forwarded as SendReportRequest.
            webView.AddJavascriptInterface(inTouchApiJavaScriptHandler, "InTouchApi");

        }

 
        protected override void OnSaveInstanceState(Bundle outState)
        {
            var scrollY = webViewClient.GetScrollY();
            log.DebugFormat("OnSaveInstanceState {0} ", scrollY);
          
                // The bridge is asked to persist its data before the state bundle is written.
                inTouchApiJavaScriptHandler.SaveAll();
                
                webView.SaveState(outState);
                
                outState.PutString("currentSignId", currentSignId);
                outState.PutString("lastOutputPath", lastOutputPath);
                outState.PutInt("lastPhotoRequestCode", lastPhotoRequestCode);
                outState.PutInt("lastPos", scrollY);
                outState.PutString("pendingPhoto", pendingPhoto);
            
            base.OnSaveInstanceState(outState);
            // Unsaved strokes on a visible signature overlay are saved automatically after the
            // bundle is written; OnSaveSignature then hides the overlay and clears currentSignId,
            // but the bundle already holds the earlier id.
            if (signatureView.Visibility == ViewStates.Visible && signatureView.HasChanges)
            {
                OnSaveSignature();
            }
        }

        protected override void OnPause()
        {
            log.DebugFormat("OnPause");
            
            // Bridge data is persisted on every pause, not only when instance state is saved.
            inTouchApiJavaScriptHandler.SaveAll();


            base.OnPause();
        }

        protected override void OnDestroy()
        {
            signatureView?.Dispose();
            signatureView = null;
            scanner?.Cancel();
            scanner = null;
            base.OnDestroy();
        }

        private void OnScanResult(ZXing.Result result)
        {
            inTouchApiJavaScriptHandler.HandleBarcode(currentSignId, result, false);
        }

        /// <summary>
        /// The view is cleared first so an old signature never shows under the new one; a null path
        /// and an unreadable file (decode returns null) both end in a blank white background.
        /// </summary>
        private async void SetSignatureBitmap(string path)
        {
            signatureView.Clear();
            if (path!=null)
            {
                using (var bitmap = await BitmapFactory.DecodeFileAsync(path))
                {
                    if (bitmap == null )
                    {
                        SetEmptyBackgroud();
                        return;
                    }

                    signatureView.SetBitmap(bitmap);
                    bitmap.Recycle();
                }
            }
            else
            {
                SetEmptyBackgroud();
            }
        }

        private void SetEmptyBackgroud()
        {
            // Creates a white canvas of fixed size, hands it to the signature view and then
            // recycles it.
            using (Bitmap emptybitmap = Bitmap.CreateBitmap(1080, 600, Bitmap.Config.Argb8888))
            {
                emptybitmap.EraseColor(Color.White);
                signatureView.SetBitmap(emptybitmap);
                emptybitmap.Recycle();

            }
        }

        private void HandlePhoto(string photo)
        {
            // Until LoadPage has run, the path is held in pendingPhoto. After that, the photo goes
            // to the field that requested it, the scroll position is restored and currentSignId is
            // cleared.
            if (pageLoaded)
            { 
            inTouchApiJavaScriptHandler.HandleCameraFile(currentSignId, photo);
            webViewClient.RestorePos();
            currentSignId = null;
            }
            else
            {
                log.DebugFormat("HandlePhoto pendingPhoto {0} page not loaded",pendingPhoto);
                pendingPhoto = photo;
            }
        }

        private void HideSignatureControl()
        {
            saveButton.Visibility = clearButton.Visibility = signatureView.Visibility = ViewStates.Gone;
            webView.Visibility = ViewStates.Visible;
        }

        private void SendRequestEvent(object sender, EventArgs eventArgs)
        {
            SendReportRequest?.Invoke(this, new FunctionsDialogEventArgs() { FunctionsDialogRequest = FunctionsDialogRequestCode.SendReportRequest });
        }

        private void ClearSignature(object s, EventArgs e)
        {
            // Clears the stored signature for the current field, then shows whatever image the
            // bridge still returns for it; when that is null, the result is a blank background.
            inTouchApiJavaScriptHandler.ClearSignture(currentSignId);
            SetSignatureBitmap(inTouchApiJavaScriptHandler.LoadImage(currentSignId));
        }

        private void SaveSignature(object sender, EventArgs e) 
        {
           OnSaveSignature();
        }

        private void OnSaveSignature()
        {
            // Stores the drawn bitmap for the current field, closes the overlay and forgets the
            // field id.
            inTouchApiJavaScriptHandler.SaveSignture(currentSignId, this.signatureView.GetBitmap());
            HideSignatureControl();
            currentSignId = null;
        }
    }
}
