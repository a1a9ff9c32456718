using System;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts.M4A;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
	/// <summary>
	/// Capture picture
	/// </summary>
	public class M4ACameraPresenter : M4ATourPresenterBase
	{


		#region Private Fields

		/// <summary>
		/// Presenter that stores a captured picture as a station image and passes the stored file
		/// back to the camera view.
		/// </summary>
		private readonly ICameraInteraction cameraInteraction;
		#endregion

		#region Constructor / Destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="M4ACameraPresenter"/> class.
		/// </summary>
		public M4ACameraPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
			: base(interaction, serviceProvider)
		{
			cameraInteraction = interaction.GetSubInteraction<ICameraInteraction>();
			cameraInteraction.SavePictureRequest += CameraInteractionOnSavePictureRequest;
		}
		#endregion

		#region Protected Methods


		/// <summary>
		/// Synchronization occured
		/// </summary>
		protected override void SynchronizationOccurred()
		{
			
		}

		/// <summary>
		/// A file has been added to the gallery
		/// </summary>
		protected override void FileAdded()
		{

		}

		#endregion

		#region Private Methods

		private void CameraInteractionOnSavePictureRequest(object sender, FunctionsDialogEventArgs functionsDialogEventArgs)
		{
			var pictureData = functionsDialogEventArgs.PictureStream.ToArray();

			IPresentationStation station = Station;

			// Without a current station the picture is thrown away.
			if (station != null)
			{
				Log.DebugFormat("CameraInteractionOnSavePictureRequest add new file bytes {0}", pictureData.Length);
                var data = GetParameterBundle();
                // Only pictures taken without an image list id go to the gallery; pictures for an
                // image list are returned through the activity result instead.
                if (String.IsNullOrEmpty(BundleProxy.GetString(data, "imageListId")))
                {
                    // The picture is named after the station type; if storing the file failed
                    // the error is logged and the view is not passed a file.
                    FileStorage.AddNewFileAsync(station.PresentationTour.CarloTourNr, station.TaNr, string.Format("{0}", station.Type == StationType.Loading ? StringType.Loading : StringType.Unloading), station.CarloStationId, FileType.Image, false, pictureData)
                     .ContinueWith(task =>
                     {
                         if (task.IsFaulted || task.IsCanceled)
                         {
                             Log.DebugFormat("CameraInteractionOnSavePictureRequest storing file failed: {0}", task.Exception);
                             return;
                         }
                         cameraInteraction.ScanFile(task.Result);
                     });

                }
				
			}
		}


		#endregion
	}
}
