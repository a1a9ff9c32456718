/*
 * Hosts the functions list dialog and the picture sources it leads to. OnCreate restores or
 * creates one FunctionsDialogFragment and forwards its item choices as FunctionsItemRequest, and
 * ShowFunctions fills and shows it. OpenGallery and StartCamera start external activities with a
 * FunctionsDialogRequestCode as the request code. OnActivityResult turns their results into
 * FunctionsItemResult. A gallery pick is read into memory on a worker thread and reported on the
 * UI thread. A camera shot is reported with the output path remembered when the camera was
 * started. That path, and the dialog when it is attached, are carried through saved instance
 * state.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;

    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Database;
    using Android.Media;
    using Android.Net;
    using Android.OS;
    using Android.Provider;

    using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
    using Pelbevio.InTouch.Contracts.Presentation;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    using Resource = Pelbevio.InTouch.Presentation.Common.Resource;
    using Uri = Android.Net.Uri;

    internal class FunctionsDialogInteractionFragment : Fragment, IFunctionsDialogInteraction
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created or restored in OnCreate, so ShowFunctions, OnSaveInstanceState and OnPause rely
        /// on OnCreate having run.
        /// </summary>
        private FunctionsDialogFragment functionsDialogFragment;

        /// <summary>
        /// Output file given to the camera. It is saved and restored so the camera result can still
        /// name the file if the fragment was recreated in the meantime.
        /// </summary>
        private string lastOutputPath;

        public event EventHandler<FunctionsDialogEventArgs> FunctionsItemRequest;

        public event EventHandler<FunctionsDialogEventArgs> FunctionsItemResult;

        /// <summary>
        /// One-shot flag: OnPause dismisses an open list dialog only when it is set, then resets it
        /// to false.
        /// </summary>
        public bool DismissFunctionsDialog { get; set; }

        public void ShowFunctions(IList<FunctionsDialogRequestCode> visibleItems, string reportName)
        {
            FragmentTransaction ft = this.FragmentManager.BeginTransaction();
            this.functionsDialogFragment.SetVisibleItems(visibleItems, reportName);
            this.functionsDialogFragment.Show(ft, typeof(FunctionsDialogFragment).FullName);
        }

        /// <summary>
        /// The picked content comes back in OnActivityResult under PictureTakeRequest.
        /// </summary>
        public void OpenGallery()
        {
            Intent intent = new Intent();
            intent.SetType("image/*");

            intent.SetFlags(ActivityFlags.ClearWhenTaskReset);
#pragma warning disable SA1008 // Opening paren must be spaced correctly
            intent.SetAction(Intent.ActionGetContent);
#pragma warning restore SA1008 // Opening paren must be spaced correctly

            this.StartActivityForResult(intent, (int)FunctionsDialogRequestCode.PictureTakeRequest);
        }
        
        public void StartCamera(IFile file)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);

#pragma warning disable SA4014 // Since this statement assigns new value, it is functionally different from ++ or -- operators
            // Stored before the camera starts because OnActivityResult reports this path for
            // CameraTakeRequest instead of reading anything from the result intent.
            this.lastOutputPath = file.FileName;
#pragma warning restore SA4014 // Since this statement assigns new value, it is functionally different from ++ or -- operators
            Uri uri = Uri.FromFile(new Java.IO.File(this.lastOutputPath));
            intent.PutExtra(MediaStore.ExtraOutput, uri);

            this.StartActivityForResult(intent, (int)FunctionsDialogRequestCode.CameraTakeRequest);
        }

        public bool CheckCamera()
        {
            try
            {
                PackageManager pm = this.Activity.PackageManager;
                // Looks for a front camera first and falls back to the general camera feature.
                bool hasCamera = pm.HasSystemFeature(PackageManager.FeatureCameraFront);
#pragma warning disable S1066 // Mergeable "if" statements should be combined
                if (hasCamera == false)
                {
                    hasCamera = pm.HasSystemFeature(PackageManager.FeatureCamera); // Try to find another camera
                }
#pragma warning restore S1066 // Mergeable "if" statements should be combined

                return hasCamera;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // If the feature query throws, the error is logged and a camera is assumed to
                // exist.
                return true; // By default
            }
        }

        /// <summary>
        /// True only when the preference asks for the system camera and at least one installed
        /// activity handles an image-capture intent.
        /// </summary>
        public bool UseSystemCamera()
        {
            if (PreferenceManager.Instance.UseSystemCamera)
            {
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                IList<ResolveInfo> activities = this.Activity.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);

                return activities != null && activities.Count > 0;
            }

            return false;
        }

        /// <summary>
        /// Registers the file with the media scanner as a JPEG. Any exception is logged and not
        /// rethrown.
        /// </summary>
        public void ScanFile(IFile file)
        {
            try
            {
                MediaScannerConnection.ScanFile(
                this.Activity,
                new[] { file.FileName },
                new[] { "image/jpeg" },
                null);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString("lastOutputPath", this.lastOutputPath);
            // The dialog fragment is stored only while it is attached; otherwise OnCreate gets no
            // fragment back and makes a new one.
            if (this.functionsDialogFragment.IsAdded)
            {
                this.FragmentManager.PutFragment(outState, typeof(FunctionsDialogFragment).FullName, this.functionsDialogFragment);
            }

            base.OnSaveInstanceState(outState);
        }

        public override void OnPause()
        {
            if (this.functionsDialogFragment != null && this.functionsDialogFragment.IsAdded && this.DismissFunctionsDialog == true)
            {
                this.functionsDialogFragment.Dismiss();
            }

            this.DismissFunctionsDialog = false;

            base.OnPause();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Restores the camera path and, if one was saved, the attached dialog fragment. When
            // no fragment comes back, a new one is created below.
            if (savedInstanceState != null)
            {
                this.lastOutputPath = savedInstanceState.GetString("lastOutputPath");
                this.functionsDialogFragment = this.FragmentManager.GetFragment(savedInstanceState, typeof(FunctionsDialogFragment).FullName) as FunctionsDialogFragment;
            }

            base.OnCreate(savedInstanceState);

            if (this.functionsDialogFragment == null)
            {
                this.functionsDialogFragment = new FunctionsDialogFragment();
            }

            // Subscribes on every OnCreate, so both a restored and a new dialog fragment report
            // choices through this fragment.
            this.functionsDialogFragment.FunctionsItemRequest += this.FunctionsDialogFragmentOnItemRequest;
        }

        public override async void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            log.DebugFormat("OnActivityResult {0} {1}", resultCode, requestCode);
            base.OnActivityResult(requestCode, resultCode, data);
            // Cancelled or failed activities, and request codes outside
            // FunctionsDialogRequestCode, are ignored without raising any event.
            if (resultCode != Result.Ok)
            {
                return;
            }

            if (!Enum.IsDefined(typeof(FunctionsDialogRequestCode), requestCode))
            {
                return;
            }

            switch ((FunctionsDialogRequestCode)requestCode)
            {
                case FunctionsDialogRequestCode.PictureTakeRequest:
                    // Runs the name lookup and the copy on a worker thread. The awaited
                    // continuation hands the result to the UI thread, carrying both the display
                    // name and the in-memory copy of the picture.
                    await Task.Run(() =>
                        {
                            string fileName = this.GetFileNameFromUri(data.Data);
                            // The stream is left open so that the handler can read it.
                            MemoryStream pictureStream = new MemoryStream();
                            {
                                // Opens the picked content through the content resolver and copies
                                // all of it into the memory stream.
                                this.Activity.ContentResolver.OpenInputStream(data.Data).CopyTo(pictureStream);
                                FunctionsDialogEventArgs result = new FunctionsDialogEventArgs
                                {
                                    FunctionsDialogRequest = FunctionsDialogRequestCode.PictureTakeRequest,
                                    Picture = fileName,
                                    PictureStream = pictureStream
                                };

                                return result;
                            }
                        }).ContinueWith(
                             (task) =>
                             {
                                 // If the read threw, the error is logged and
                                 // FunctionsItemResult is not raised.
                                 if (task.IsFaulted)
                                 {
                                     log.Error(task.Exception);
                                     return;
                                 }

                                 this.Activity.RunOnUiThread(() => this.FunctionsItemResult?.Invoke(this, task.Result));
                             });
                    break;
                case FunctionsDialogRequestCode.CameraTakeRequest:
                    // Raised synchronously with only the stored path. No stream is attached here,
                    // unlike the gallery case.
                    if (this.FunctionsItemResult != null)
                    {
                        FunctionsDialogEventArgs result = new FunctionsDialogEventArgs
                        {
                            FunctionsDialogRequest = FunctionsDialogRequestCode.CameraTakeRequest,
                            Picture = this.lastOutputPath
                        };

                        this.FunctionsItemResult(this, result);
                    }

                    break;
            }
        }

        /// <summary>
        /// Asks the content resolver for the display-name column and reads it from the first row. A
        /// null cursor yields an empty string.
        /// </summary>
        private string GetFileNameFromUri(Uri contentUri)
        {
            string[] projection = { MediaStore.Images.Media.InterfaceConsts.DisplayName };
            using (ICursor cursor = this.Activity.ContentResolver.Query(contentUri, projection, null, null, null))
            {
                if (cursor != null)
                {
                    int columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts
                                                                              .DisplayName);
                    cursor.MoveToFirst();
                    return cursor.GetString(columnIndex);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Re-raises the dialog's choice with the same args, so listeners only need to subscribe to
        /// this fragment.
        /// </summary>
        private void FunctionsDialogFragmentOnItemRequest(object sender, FunctionsDialogEventArgs eventArgs)
        {
            if (this.FunctionsItemRequest != null)
            {
                this.FunctionsItemRequest(this, eventArgs);
            }
        }
    }
}
