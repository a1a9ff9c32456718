/*
 * Connects a checklist screen to its checklist storage and to the camera and signature screens it
 * launches. Once the internet communication service connects, ShowChecklist reads the storage type
 * and id from the parameter bundle, fetches the storage and hands it to the checklist interaction.
 * Picture and signature requests first create a pending file, then start a screen under a request
 * code. OnActivityResult matches that code, refreshes the file and files it under the item's key
 * in the storage. The storage field is set only in ShowChecklist, so the event handlers that use
 * it depend on that having run first.
 */
namespace Pelbevio.InTouch.Business.M4A.Presenters
{
  using System;
  using System.Linq;

  using Pelbevio.InTouch.Contracts.DataAccess;
  using Pelbevio.InTouch.Contracts.Presentation;
  using Pelbevio.InTouch.InTouchService.Contracts;
  using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
  using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
  using Pelbevio.Mobile.Contracts.M4A;

  /// <summary>
  /// Checklist presenter for Android
  /// </summary>
  public class ChecklistPresenter : M4ATourPresenterBase
  {
    /// <summary>
    /// Passed to the camera interaction, matched in OnActivityResult, and used as the key for
    /// GetLastCallParams when a result arrives without a bundle.
    /// </summary>
    private const int CameraRequestCode = 201602071;

    /// <summary>
    /// Passed to the signature interaction, and selects the single-file replace branch in
    /// OnActivityResult.
    /// </summary>
    private const int SignatureRequestCode = 201602072;

    private readonly IChecklistInteraction checklistInteraction;

    /// <summary>
    /// Stays null until ShowChecklist runs.
    /// </summary>
    private IChecklistStorage storage;

    /// <summary>
    /// Read together with storageId in ShowChecklist, forwarded to the signature screen, and used
    /// to choose the ids written into new files in CreateFile.
    /// </summary>
    private StorageType storageType;

    private string storageId;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChecklistPresenter"/> class.
    /// </summary>
    /// <param name="interaction">The interaction.</param>
    /// <param name="serviceProvider">Service provider.</param>
    public ChecklistPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
      : base(interaction, serviceProvider)
    {
      // The sub-interaction may be absent; in that case no handlers are attached.
      this.checklistInteraction = this.GetSubInteraction<IChecklistInteraction>();

      if (this.checklistInteraction != null)
      {
        this.checklistInteraction.SaveData += this.ChecklistInteractionOnSaveValues;
        this.checklistInteraction.SignatureRequest += this.ChecklistInteractionOnSignatureRequest;
        this.checklistInteraction.TakePictureRequest += this.ChecklistInteractionOnTakePictureRequest;
      }
    }

    /// <summary>
    /// Gets chechlist interaction.
    /// </summary>
    private IChecklistInteraction ChecklistInteraction
    {
      get { return this.checklistInteraction; }
    }

    /// <summary>
    /// Handles synchronization occurs.
    /// </summary>
    protected override void SynchronizationOccurred()
    {
    }

    /// <summary>
    /// Handles file added.
    /// </summary>
    protected override void FileAdded()
    {
    }

    /// <summary>
    /// Handles activity result.
    /// </summary>
    /// <param name="resultCode">The result code.</param>
    /// <param name="requestCode">The request code.</param>
    /// <param name="resultBundle">The result bundle.</param>
    protected override void OnActivityResult(bool resultCode, int requestCode, object resultBundle)
    {
      this.Log.DebugFormat("OnActivityResult {0} {1}", resultCode, requestCode);
      // The base handler runs first, even for cancelled results and for request codes this class
      // does not own.
      base.OnActivityResult(resultCode, requestCode, resultBundle);

      // Activity ended with cancel
      if (!resultCode)
      {
        return;
      }

      // If the bundle helper is not available yet, the same call is posted again to the UI thread;
      // resultCode is already true at this point.
      if (this.BundleProxy == null)
      {
        this.RunOnUiThread(() => this.OnActivityResult(true, requestCode, resultBundle));
        return;
      }

      if (requestCode != CameraRequestCode && requestCode != SignatureRequestCode)
      {
        return;
      }

      long itemNumber;
      Guid? fileId;
      // With a bundle, item number and file id come from the keys written in
      // ChecklistInteractionOnSignatureRequest. Without one, the interaction's last call
      // parameters for CameraRequestCode are used.
      if (resultBundle != null)
      {
        itemNumber = this.BundleProxy.GetLong(resultBundle, "Pelbevio.InTouch.Presentation.M4A.ChecklistitemNumber");
        fileId = this.BundleProxy.GetGuid(resultBundle, "Pelbevio.InTouch.Presentation.M4A.FileId");
      }
      else
      {
        this.checklistInteraction.GetLastCallParams(CameraRequestCode, out itemNumber, out fileId);
      }

      // Without a file id nothing is stored or saved.
      if (!fileId.HasValue)
      {
        return;
      }

      var checklistItem = this.ChecklistFromBundle.Items.FirstOrDefault(i => i.Number == itemNumber);

      var file = this.FileStorage.GetFile(fileId.Value);
      // The update is not awaited, so storing and saving below run before it finishes. Its
      // continuation refreshes the checklist on the UI thread.
      this.FileStorage.UpdateFileAsync(file).ContinueWith(t => this.RunOnUiThread(() => this.checklistInteraction.Update()));

      // A signature item holds one file. A previous file with a different Guid is removed before
      // the new one is put under the item key. When the signature request reused the existing
      // file, the Guids match and nothing is removed.
      if (requestCode == SignatureRequestCode)
      {
        var oldFile = this.storage.GetFile(this.storage.GetItemKey(checklistItem));
        if (oldFile != null && file.Guid != oldFile.Guid)
        {
          this.FileStorage.RemoveFileAsync(oldFile, true);
        }

        this.storage.PutFile(this.storage.GetItemKey(checklistItem), file);
      }
      else
      {
        // A picture is appended to the item's file collection, so one item can collect several
        // photos.
        this.storage.AddFileToCollection(this.storage.GetItemKey(checklistItem), file);
        this.checklistInteraction.Update();
      }

      this.storage.Save();
    }

    /// <summary>
    /// Handles service bind.
    /// </summary>
    /// <param name="serviceType">Type of service.</param>
    /// <param name="service">The service.</param>
    protected override void OnServiceConnect(Type serviceType, object service)
    {
      base.OnServiceConnect(serviceType, service);

      // The checklist is shown only after this service has bound, because the storage is obtained
      // from Communication.
      if (typeof(IInternetCommunication) == serviceType && this.Communication != null)
      {
        this.ShowChecklist();
      }
    }

    /// <summary>
    /// Handles take picture request.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void ChecklistInteractionOnTakePictureRequest(object sender, ValueEventArgs<long> e)
    {
      long itemNumber = e.Value;
      // The pending file exists before the camera starts, so its id can be passed along with the
      // item number and request code.
      var file = this.CreateFile(itemNumber);

      this.checklistInteraction.StartCameraInteraction(file, itemNumber, CameraRequestCode);
    }

    /// <summary>
    /// Handles signature request.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void ChecklistInteractionOnSignatureRequest(object sender, ValueEventArgs<long> e)
    {
      long itemNumber = e.Value;
      IFile file;

      var checklistItem = this.ChecklistFromBundle.Items.FirstOrDefault(c => c.Number == itemNumber);
      // An unknown item number logs an error and re-shows the checklist without starting the
      // signature screen.
      if (checklistItem != null)
      {
        // An existing file for the item is reused, which keeps its Guid across re-signing.
        file = this.storage.GetFile(this.storage.GetItemKey(checklistItem)) ?? this.CreateFile(itemNumber);
      }
      else
      {
        this.Log.ErrorFormat("ChecklistInteractionOnSignatureRequest unknown number {0}", itemNumber);
        this.checklistInteraction.Show();
        return;
      }

      // The options carry the item number and file id, which OnActivityResult reads back, plus the
      // storage id and type.
      object options = this.GetParameterBundle();
      this.BundleProxy.PutLong(options, "Pelbevio.InTouch.Presentation.M4A.ChecklistitemNumber", itemNumber);
      this.BundleProxy.PutString(options, "Pelbevio.InTouch.Presentation.M4A.StorageIdTag", this.storageId);
      this.BundleProxy.PutInt(options, "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag", (int)this.storageType);
      this.BundleProxy.PutGuid(options, "Pelbevio.InTouch.Presentation.M4A.FileId", file.Guid);
      
      this.StartInteraction(typeof(ISignatureInteraction), options, ChecklistPresenter.SignatureRequestCode);
    }

    /// <summary>
    /// Creates new file
    /// </summary>
    /// <param name="itemNumber">Checklist item number</param>
    /// <returns>New file</returns>
    private IFile CreateFile(long itemNumber)
    {
      // Ids that do not apply to the storage type stay 0 or null.
      long tourNr = 0;
      long taNr = 0;
      long stationId = 0;
      Guid? messageId = null;
      
      // Tour storage sets only the tour number. Station storage also sets the TaNr and station id.
      // Message storage takes the message id from the parameter bundle. Any other type leaves all
      // defaults.
      switch (this.storageType)
      {
        case StorageType.Tour:
          tourNr = this.Tour.CarloTourNr;
          break;

        case StorageType.Station:
          tourNr = this.Tour.CarloTourNr;
          taNr = this.Station.TaNr;
          stationId = this.Station.CarloStationId;
          break;

        case StorageType.Message:
          messageId = this.BundleProxy.GetGuid(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.MessageId");
          break;
      }

      var checklistItem = this.ChecklistFromBundle.Items.FirstOrDefault(i => i.Number == itemNumber);
      // The checklist item's designation becomes the file's name argument, and the file is created
      // with FileType.Signature.
      return this.FileStorage.AddPendingFile(checklistItem.Designation, tourNr, taNr, stationId, null, messageId, FileType.Signature);
    }

    /// <summary>
    /// Shows checklist.
    /// </summary>
    private void ShowChecklist()
    {
      var checklist = this.ChecklistFromBundle;

      // The storage type and id must be read before the storage is requested and before any
      // picture or signature handler runs.
      this.storageType = (StorageType)this.BundleProxy.GetInt(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag");
      this.storageId = this.BundleProxy.GetString(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.StorageIdTag");

      this.Log.DebugFormat("ShowChecklist Type: {0} Id {1} Checklsit {2}", this.storageType, this.storageId, checklist);

      this.storage = this.Communication.GetChecklistStorage(this.storageId, this.storageType, checklist);
      // Storage, definition and send flag are set before Show so the interaction displays with its
      // data.
      this.ChecklistInteraction.Storage = this.storage;
      this.ChecklistInteraction.ChecklistDefinition = checklist;
      this.ChecklistInteraction.CanSend = true;

      ChecklistInteraction.Show();
    }
    
    /// <summary>
    /// Handles save request.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="valueEventArgs">The event args.</param>
    private void ChecklistInteractionOnSaveValues(object sender, ValueEventArgs<bool> valueEventArgs)
    {
      // The event value sets Finished and is also returned as the result. Save is not called here.
      this.storage.Finished = valueEventArgs.Value;
      this.SetResult(this.GetParameterBundle(), valueEventArgs.Value);
    }
  }
}
