/*
 * Shows a station's HTML report and generates and sends it on request. When the internet
 * communication service connects, a report URL and a report storage are fetched for the current
 * station and loaded into the view. That storage later generates the report and is saved in
 * Dispose. Generation takes two callbacks: one stores auxiliary files and returns their checksum,
 * the other optionally sends a templated message and stores the main report file. A failed run is
 * retried after five seconds, with at most five attempts, and the interaction finishes on the UI
 * thread either way.
 */
using System;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts.M4A;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
	public class ReportPresenter : M4ATourPresenterBase
	{
		#region Private Fields

		private readonly IReportInteraction reportInteraction;

		/// <summary>
		/// Filled by the out parameter of GetHtmlReport when the communication service connects.
		/// </summary>
		private IReportStorage reportStorage;

		/// <summary>
		/// Attempts left: set to 5 for each send request and decremented on each failure, giving
		/// five runs at most.
		/// </summary>
		private int generateRetry;
		#endregion

		#region Constructor / Destructor

		public ReportPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
			: base(interaction, serviceProvider)
		{
			reportInteraction = interaction.GetSubInteraction<IReportInteraction>();
			reportInteraction.SendReportRequest += ReportInteractionOnSendReportRequest;
			reportInteraction.TakePictureRequest += ReportInteractionOnTakePictureRequest;

			
		}
		#endregion

		#region Protected Methods


		protected override void OnServiceConnect(Type serviceType, object service)
		{
			base.OnServiceConnect(serviceType, service);

			string reportUrl;

			// The page loads only if the lookup succeeds and returns a non-blank URL.
			// reportStorage is still assigned by the out parameter even when the URL check fails.
			if (typeof(IInternetCommunication) == serviceType &&
				Communication != null &&
				Communication.GetHtmlReport((IStation)Station, out reportUrl, out reportStorage) && 
				!string.IsNullOrWhiteSpace(reportUrl))
			{
				// Get the report url and show it
				reportInteraction.LoadPage(reportUrl, reportStorage);
			}

		}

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

		/// <summary>
		/// Dispose of this presenter and unregister any event handlers
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			reportInteraction.SendReportRequest -= ReportInteractionOnSendReportRequest;
			reportInteraction.TakePictureRequest -= ReportInteractionOnTakePictureRequest;



			base.Dispose(disposing);

			// Saved after base disposal, then released so a repeated Dispose does not save again.
			if (reportStorage != null)
			{
				reportStorage.Save();
				reportStorage = null;
			}
		}

		/// <summary>
		/// The result of the started interaction
		/// </summary>
		protected override void OnActivityResult(bool resultCode, int requestCode, object resultBundle)
		{
			Log.DebugFormat("OnActivityResult {0} {1}", resultCode, requestCode);

			base.OnActivityResult(resultCode, requestCode, resultBundle);

			// Unsuccessful results, and request codes that are not FunctionsDialogRequestCode
			// values, are ignored.
			if (!resultCode)
				return;

			if (!Enum.IsDefined(typeof(FunctionsDialogRequestCode), requestCode))
				return;

			// Without a bundle proxy the result is re-posted to the UI thread. The repeated call
			// runs base.OnActivityResult a second time for the same result.
			if (BundleProxy == null)
			{
				RunOnUiThread(() =>
				{
					OnActivityResult(true, requestCode, resultBundle);
				});
				return;
			}

			switch ((FunctionsDialogRequestCode)requestCode)
			{
				case FunctionsDialogRequestCode.GalleryPicturePicked:
					var path = BundleProxy.GetString(resultBundle, "Data");
					if(path!= null)
					{
						reportInteraction.HandleGalleryFile(path);
					}
					break;
				case FunctionsDialogRequestCode.CameraPicturePicked:

					var filename = BundleProxy.GetString(resultBundle, "path");
					var imageListId = BundleProxy.GetString(resultBundle, "id");
					// A camera result needs both an image list id and a file path; if either is
					// blank, the result is dropped.
					if (!string.IsNullOrWhiteSpace(imageListId) && !string.IsNullOrWhiteSpace(filename))
					{
						reportInteraction.HandleCameraData(imageListId, filename);
					}

					break;
			}
		}

		/// <summary>
		/// Add a report auxiliary file
		/// </summary>
		private async Task<string> AddReportAuxFileAsync(IStation station, string path, FileType fileType)
		{
			try
			{
				var file =
					await FileStorage.AddNewFileAsync(station.Tour.CarloTourNr, station.TaNr, station.CarloStationId,
						fileType,
						false, path);

				// Return checksum
				return file.Checksum;
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				// Logs and rethrows, so the Task returned to the report storage still faults.
				throw;
			}
		}

		/// <summary>
		/// Add the report main file
		/// </summary>
		private Task AddReportMainFileAsync(IStation station, string reportName, byte[] report)
		{
			// Get the send text from the interaction
			if (!string.IsNullOrWhiteSpace(reportStorage.SendMessageTemplate))
			{
				// Template placeholders: {0} tour number, {1} TaNr, {2} the station type text from
				// the view.
				var messageText = string.Format(reportStorage.SendMessageTemplate,
					station.Tour.CarloTourNr, station.TaNr,
					reportInteraction.GetStationType(station.Type));

				// Add a new text message, that was dictated by teh template
				Communication.CreateNewMessage(messageText);
			}

			// add the report file to the file gallery. This way it will automatically be synchronized
			// Special name to avoid conflicts 
			return FileStorage.AddNewFileAsync(station.Tour.CarloTourNr, station.TaNr,
				string.Format("{0}_{1}", reportName, station.Type == StationType.Loading ? StringType.Loading : StringType.Unloading),
				station.CarloStationId, FileType.Report, false, report);
		}

		/// <summary>
		/// Take a picture
		/// </summary>
		private void ReportInteractionOnTakePictureRequest(object sender, string id)
		{
			var data = GetParameterBundle();
			// The view's image list id travels to the camera interaction under "imageListId". The
			// result returns as CameraPicturePicked, with "id" and "path" read in
			// OnActivityResult.
			BundleProxy.PutString(data,"imageListId",id);
			StartInteraction(typeof(ICameraInteraction), data, (int)FunctionsDialogRequestCode.CameraPicturePicked);
		}

		/// <summary>
		/// Generate and send the report
		/// </summary>
		private void ReportInteractionOnSendReportRequest(object sender, FunctionsDialogEventArgs functionsDialogEventArgs)
		{
			generateRetry = 5;
			StartReportGeneration();

		}

		private void StartReportGeneration()
		{
			// ContinueWith runs OnGenerateFinish whether the generation succeeds or fails.
			reportStorage.GenerateReportAsync(AddReportAuxFileAsync, AddReportMainFileAsync, (IStation)Station).ContinueWith(OnGenerateFinish);
		}

		private void OnGenerateFinish(Task task)
		{
			// Only faults count as failures; a cancelled task finishes the interaction like a
			// success.
			if (task.IsFaulted)
			{
				Log.Error(task.Exception);

				generateRetry--;
				// Trace: 5 → 4 after the first failure and a retry follows. The fifth failure
				// brings it to 0, and the interaction finishes.
				if (generateRetry > 0)
				{
					Task.Delay(5000).ContinueWith(t=>{ StartReportGeneration();});
					return;
				}
 			}


			RunOnUiThread(FinishInteraction);
		}
		#endregion
	}
}
