/*
 * Shows the general checklists named in the client configuration and turns a filled-in checklist
 * into a new message. After each synchronization the configured checklists are resolved and handed
 * to the view on the UI thread. When the view raises ShowDetails, ShowChecklist opens a checklist
 * interaction under GeneralChecklistCode with a bundle naming the storage, its message id and the
 * checklist number. OnActivityResult reads those same bundle keys back to reload the storage and
 * create the message.
 */
using System;
using System.Linq;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.Mobile.Contracts.M4A;

namespace Pelbevio.InTouch.Business.M4A.Presenters
{
	public class GeneralChecklistPresenter : M4ATourPresenterBase
	{
		#region Constants

		private const int GeneralChecklistCode = 2016020601;

		#endregion

		#region Fields

		private readonly IGeneralChecklistInteraction interaction;

		#endregion

		#region Contructors

		public GeneralChecklistPresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider)
			: base(interaction, serviceProvider)
		{
			this.interaction = interaction.GetSubInteraction<IGeneralChecklistInteraction>();

			this.interaction.ShowDetails += ShowChecklist;
		}

		#endregion

		#region Methods

		protected override void Dispose(bool disposing)
		{
			interaction.ShowDetails -= ShowChecklist;

			base.Dispose(disposing);
		}

		protected override void SynchronizationOccurred()
		{
			if (ClientConfiguration != null)
			{
				// Numbers that do not resolve to a checklist are dropped, so the view only gets
				// existing checklists; the list is built here and only the Update call runs on the
				// UI thread.
				var generalChecklists = ClientConfiguration.GeneralChecklistsNumbers
					.Select(num => ClientConfiguration.GetChecklistByNumber(num))
					.Where(checklst => checklst != null)
					.ToList();

				RunOnUiThread(() => interaction.Update(generalChecklists));
			}
		}

		protected override void FileAdded()
		{
		}

		protected override void OnActivityResult(bool resultCode, int requestCode, object resultBundle)
		{
			Log.DebugFormat("OnActivityResult {0} {1}", resultCode, requestCode);

			base.OnActivityResult(resultCode, requestCode, resultBundle);

			// A cancelled or failed result ends here, after the base class has already seen it.
			if (!resultCode)
			{
				return;
			}

			// When the bundle proxy is not available yet, the call is repeated on the UI thread;
			// resultCode is passed as true because only a successful result reaches this point.
			if (BundleProxy == null)
			{
				RunOnUiThread(() => OnActivityResult(true, requestCode, resultBundle));
				return;
			}

			if (requestCode != GeneralChecklistCode)
			{
				return;
			}

			// ShowChecklist wrote the storage type as an int, so it is narrowed to short before
			// the enum cast.
			var storageType = (StorageType)(short)BundleProxy.GetInt(resultBundle, "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag");
			var storageId = BundleProxy.GetString(resultBundle, "Pelbevio.InTouch.Presentation.M4A.StorageIdTag");
			var checklistNumber = BundleProxy.GetLong(resultBundle, "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber");
			var checklist = ClientConfiguration?.GetChecklistByNumber(checklistNumber);
			var checklistStorage = Communication.GetChecklistStorage(storageId, storageType, checklist);
			// The message id that ShowChecklist stored in the checklist storage is parsed back, so
			// the message gets the same id the checklist was opened with.
			var messageId = Guid.Parse(checklistStorage.GetString("Pelbevio.InTouch.Presentation.M4A.MessageId", null));
			Communication.CreateNewMessageFromChecklist(messageId, checklistStorage, GetSubInteraction<ILocalStringProvider>());
		}

		private void ShowChecklist(object sender, ValueEventArgs<IChecklist> args)
		{
			var checklistBundle = BundleProxy.Create();
			// The checklist number doubles as the storage id, so checklist 42 always maps to
			// storage "42" of type ChecklistGeneral.
			var storageId = args.Value.Number.ToString();
			var storage = Communication.GetChecklistStorage(storageId, StorageType.ChecklistGeneral, args.Value);
			var id = storage.GetString("Pelbevio.InTouch.Presentation.M4A.MessageId", null);

			// A message id is created and saved only on first opening; later openings of the same
			// checklist reuse the stored id.
			if (string.IsNullOrWhiteSpace(id))
			{
				id = Guid.NewGuid().ToString();
				storage.PutString("Pelbevio.InTouch.Presentation.M4A.MessageId", id);
				storage.Save();
			}

			BundleProxy.PutString(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.MessageId", id);
			BundleProxy.PutString(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.StorageIdTag", storageId);
			BundleProxy.PutInt(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag", (int)StorageType.ChecklistGeneral);
			BundleProxy.PutLong(checklistBundle, "Pelbevio.InTouch.Presentation.M4A.ChecklistNumber", args.Value.Number);

			StartInteraction(typeof(IChecklistInteraction), checklistBundle, GeneralChecklistCode);
		}

		#endregion
	}
}
