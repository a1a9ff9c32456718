/*
 * Lets the user draw a signature on a SignatureView over a background that is either a previous
 * drawing, a file or an orientation-specific template. Button clicks become ClearRequest and
 * SaveRequest events for subscribers, while SetBackground and Save(Stream) are the calls that load
 * and extract the image. Across recreation, the current drawing is kept as PNG bytes in this
 * activity's own Intent extras; SetBackground checks them before anything else, and Clear removes
 * them.
 */
using System;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Pelbevio.Mobile.Forms.UI;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    [Activity(Label = "@string/Signature_Label")]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(SignaturePresenter))]
    public class SignatureActivity : GpsConnectionActionBarActivity, ISignatureInteraction, ILocalStringProvider
    {
        private const string SignatureBitmap = "SignatureBitmapKey";

        public event EventHandler BackRequest;

        public event EventHandler SaveRequest;

        public event EventHandler ClearRequest;

        private SignatureView signatureView;

        public async void SetBackground(string path, string[] signatureDetails)
        {            
                // A drawing stored by OnSaveInstanceState takes priority and is shown as it is,
                // and the method returns before the template and the detail text are drawn.
                var bitmapData = Intent.GetByteArrayExtra(SignatureBitmap);
                if (bitmapData != null)
                {
                    using (Android.Graphics.Bitmap bitmap = await BitmapFactory.DecodeByteArrayAsync(bitmapData, 0, bitmapData.Length))
                    {
                        signatureView.SetBitmap(bitmap);
                        bitmap.Recycle();
                    }

                    return;
                }

                // Without a path, the template drawable is chosen to match the current
                // orientation, landscape or portrait.
                int resourceId = Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape
                                  ? Common.Resource.Drawable.Signature_Horizontal
                                  : Common.Resource.Drawable.Signature_Vertical;
                using (var bitmap = await (path == null ?
                    BitmapFactory.DecodeResourceAsync(Resources, resourceId) :
                    BitmapFactory.DecodeFileAsync(path)))
                {
                    signatureView.SetBitmap(bitmap);

                    // Free the cached memory.
                    bitmap.Recycle();
                }

                // The signature details are written onto the freshly loaded background.
                signatureView.WriteTextToBitmap(signatureDetails);            
        }

        public void Save(System.IO.Stream stream)
        {
            using (var bitmap = signatureView.GetBitmap())
            {
                if (bitmap != null)
                {
                    // PNG is lossless, so the quality value of 100 has no effect; nothing is
                    // written when the view returns no bitmap.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

                    // Free the cached memory.
                    bitmap.Recycle();
                }
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Common.Resource.Layout.SignatureActivity);

            FindViewById<View>(Common.Resource.Id.Signature_Clear).Click += Clear;
            FindViewById<View>(Common.Resource.Id.Signature_Save).Click += Save;
            signatureView = FindViewById<SignatureView>(Common.Resource.Id.Signature_SignatureView);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Encodes the current drawing with Save(Stream) and stores the bytes under
            // SignatureBitmap in the Intent, where SetBackground can restore them.
            using (MemoryStream stream = new MemoryStream())
            {               
                Save(stream);
                this.Intent.PutExtra(SignatureBitmap, stream.ToArray());                
            }
        }

        protected override void OnDestroy()
        {
            if (signatureView != null)
            {
                signatureView.Dispose();
                signatureView = null;
            }
            
            base.OnDestroy();
        }
        
        protected virtual void OnBackRequest()
        {
            // Copying the delegate to a local avoids a race where a handler is removed between the
            // null check and the call.
            var handler = BackRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnSaveRequest()
        {
            var handler = SaveRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnClearRequest()
        {
            var handler = ClearRequest;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void Clear(object s, EventArgs e)
        {
            OnClearRequest();
            // Removing the saved bytes keeps a later SetBackground from restoring the cleared
            // drawing.
            Intent.RemoveExtra(SignatureBitmap);
        }

        private void Save(object sender, EventArgs e)
        {
            OnSaveRequest();
            // Subscribers to SaveRequest run before the result is set and the activity finishes.
            SetResult(GetParameterBundle(), true);
            Finish();
        }
    }
}
