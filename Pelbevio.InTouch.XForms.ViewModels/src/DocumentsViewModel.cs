/*
 * Builds the grouped document list of the documents page from the configured checklists, their
 * saved checklist storages (split into draft, pending and transferred) and the common links.
 * Refreshes come from the refresh command, from deletions, from sending a checklist after it is
 * opened and from the UpdateDocuments message-bus notification. Each refresh runs through
 * DeviceEx.InvokeInBackgroundAsync, and the refreshes are serialized by a semaphore because every
 * fill replaces the same group collections and rebuilds Documents. Opening a checklist shows it
 * through the navigation service, then hands the resulting storage to CheckListHelper for sending
 * and refreshes again. UpdateAsync switches the view type and starts a refresh, and the
 * message-bus subscription made in the constructor is removed in Dispose.
 */
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.DataAccess;
using Pelbevio.InTouch.DataAccess.Communication;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Pelbevio.InTouch.Contracts.InTouchMessages;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    using Utils = Pelbevio.InTouch.XForms.Utils;
    /// <summary>
    /// Document view model
    /// </summary>
    public class DocumentsViewModel : ConnectionAwareViewModel, Contracts.Interfaces.IDocumentsViewModel
    {
        /// <summary>
        /// The grouped documents of checklists
        /// </summary>
        public Utils.Extensions.SmartObservableCollection<Utils.Extensions.SmartObservableCollection<IDocument>> Documents { get; } = new Utils.Extensions.SmartObservableCollection<Utils.Extensions.SmartObservableCollection<IDocument>>();

        /// <summary>
        /// The view type of the documents page
        /// </summary>
        public DocumentsViewType ViewType { get; set; } = DocumentsViewType.Default;

        /// <summary>
        /// The document group of checklists
        /// </summary>
        private Utils.Extensions.SmartObservableCollection<IDocument> ChecklistsGroup { get; } = new Utils.Extensions.SmartObservableCollection<IDocument>(() => Strings.Checklists);

        /// <summary>
        /// The document group of draft checklists
        /// </summary>
        private Utils.Extensions.SmartObservableCollection<IDocument> ChecklistDraftsGroup { get; } = new Utils.Extensions.SmartObservableCollection<IDocument>(() => Strings.Checklists_Draft);

        /// <summary>
        /// The document group of pending checklists
        /// </summary>
        private Utils.Extensions.SmartObservableCollection<IDocument> ChecklistPendingGroup { get; } = new Utils.Extensions.SmartObservableCollection<IDocument>(() => Strings.Checklists_Pending);

        /// <summary>
        /// The document group of transferred checklists
        /// </summary>
        private Utils.Extensions.SmartObservableCollection<IDocument> ChecklistTransferredGroup { get; } = new Utils.Extensions.SmartObservableCollection<IDocument>(() => Strings.Checklists_Transferred);

        /// <summary>
        /// The document group of links
        /// </summary>
        private Utils.Extensions.SmartObservableCollection<IDocument> LinksGroup { get; } = new Utils.Extensions.SmartObservableCollection<IDocument>(() => Strings.Links);

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentsViewModel"/> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public DocumentsViewModel(Contracts.Interfaces.IViewModelContext viewModelContext) : base(viewModelContext)
        {
            Title = Strings.Menu_Documents;

            // The refresh command sets IsRefreshing before queuing the background fill, so the
            // page shows refreshing at once; FillDocumentsAsync sets it back to false at its end.
            RefreshCommand = new CustomCommand(ExecuteRefreshCommand);
            OpenDocumentCommand = new CustomCommand<IDocument>(ExecuteOpenDocumentCommandAsync);
            DeleteDocumentCommand = new CustomCommand<IDocument>(ExecuteDeleteDocumentCommandAsync);

            // The message bus itself is used as the subscription owner; Dispose unsubscribes with
            // the same owner and message name, so the two calls must stay matched.
            ViewModelContext.MessageBus.Subscribe(ViewModelContext.MessageBus, nameof(UpdateDocuments), OnUpdateDocuments);
        }

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        public ICustomCommand RefreshCommand { get; }

        /// <summary>
        /// Gets the open document command.
        /// </summary>
        public ICustomCommand OpenDocumentCommand { get; }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        public ICustomCommand DeleteDocumentCommand { get; }

        /// <summary>
        /// Determines if the page is refreshing
        /// </summary>
        private bool isRefreshing = true;

        /// <summary>
        /// Gets a value indicating whether this instance is refreshing.
        /// </summary>
        public bool IsRefreshing
        {
            // The backing field starts as true, so the page reports refreshing until the first
            // fill completes.
            get => isRefreshing;
            set => SetValue(ref isRefreshing, value);
        }

        /// <inheritdoc />
        public override async Task UpdateAsync(object? data)
        {
            await base.UpdateAsync(data);

            // Only a DocumentsViewType payload changes the view and triggers a refresh; any other
            // data goes only to the base implementation.
            if (data is DocumentsViewType viewType)
            {
                ViewType = viewType;
                // The fill is queued in the background by the command, so UpdateAsync can return
                // before the groups are rebuilt.
                RefreshCommand.Execute(null);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing after the first.
            if (IsDisposed == true)
            {
                return;
            }

            if (disposing == true)
            {
                // The message-bus subscription is removed only on explicit disposal, when
                // disposing is true.
                ViewModelContext.MessageBus.Unsubscribe(ViewModelContext.MessageBus, nameof(UpdateDocuments));
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// One fill at a time: refreshes run in the background and can come together (a sent checklist's refresh and
        /// the data refresh of its message); two fills at once interleave on the shared groups and list them twice.
        /// </summary>
        private readonly SemaphoreSlim fillLock = new SemaphoreSlim(1, 1);

        /// <inheritdoc/>
        protected override async Task RefreshViewModelAsync()
        {
            // Waits instead of skipping, so a refresh requested during a fill still runs
            // afterwards on the newest data; the release in finally lets later refreshes proceed
            // even when a fill throws.
            await fillLock.WaitAsync();
            try
            {
                await FillDocumentsAsync();
            }
            finally
            {
                fillLock.Release();
            }
        }

        private void ExecuteRefreshCommand()
        {
            IsRefreshing = true;

            // The returned task is discarded so the command returns immediately while the fill
            // proceeds on its own.
            _ = DeviceEx.InvokeInBackgroundAsync(RefreshViewModelAsync);
        }

        private async Task ExecuteOpenDocumentCommandAsync(IDocument? document)
        {
            // Documents without an open action, or a null document, are ignored.
            if (document?.OpenAsync != null)
            {
                await document.OpenAsync();
            }
        }

        private async Task ExecuteDeleteDocumentCommandAsync(IDocument? document)
        {
            // Context is either a single storage or a list of storages, and the list case deletes
            // them one after another; any other Context, including null, deletes nothing but still
            // triggers the refresh below.
            if (document?.Context is IChecklistStorage checkListStorage)
            {
                await checkListStorage.DeleteAsync();
            }
            else if (document?.Context is List<IChecklistStorage> checkListStorages)
            {
                foreach (var storage in checkListStorages)
                {
                    await storage.DeleteAsync();
                }
            }

            // Refreshing after deletion removes the deleted storages from their groups.
            await DeviceEx.InvokeInBackgroundAsync(RefreshViewModelAsync);
        }

        /// <summary>
        /// Fills the grouped documents from the configured checklists, the checklist storages and the links.
        /// </summary>
        private async Task FillDocumentsAsync()
        {
            var configuration = ViewModelContext.ConfigurationProvider.Configuration;

            // A null list of numbers is treated as an empty one.
            IEnumerable<long>? numbers = configuration.GeneralChecklistsNumbers;

            // Numbers for which GetChecklistByNumber returns null are dropped, so later steps only
            // see existing checklists.
            var checklists = (numbers ?? new long[] { })
                .Select(number => configuration.GetChecklistByNumber(number))
                .Where(checklist => checklist != null)
                .ToArray();

            // The storages of every configured checklist are flattened into one array, which the
            // three storage groups below filter by state.
            var storages = checklists
                .SelectMany(c => ViewModelContext.CheckListHelper.GetAvailableChecklistStorages(c))
                .ToArray();

            ChecklistsGroup.ReplaceSource(checklists
                .Select(checklist =>
                {
                    var document = new Document
                    {
                        Designation = checklist.Designation,
                        OpenAsync = () => OpenChecklistAsync(checklist)
                    };

                    return document;
                })
                .ToArray());

            // Drafts are non-empty and unconfirmed, newest first; only these documents get a
            // Context and IsRemovable, so drafts are the only group the delete command acts on.
            ChecklistDraftsGroup.ReplaceSource(storages
                .Where(c => c.IsEmpty == false && c.Confirmed == false)
                .OrderByDescending(storage => storage.CreationTime)
                .Select(storage =>
                {
                    // The label joins the checklist designation, GenerateDesignation(20) and the
                    // creation time in the culture's general short date and time pattern ("g"),
                    // separated by " - ".
                    var document = new Document
                    {
                        Context = storage,
                        IsRemovable = true,
                        Designation = $"{storage.Checklist.Designation} - {storage.GenerateDesignation(20)} - {storage.CreationTime:g}",
                        OpenAsync = () => OpenChecklistAsync(storage)
                    };

                    return document;
                })
                .ToArray());

            // Pending means non-empty, confirmed and not yet sent; these entries carry no Context
            // and are not removable.
            ChecklistPendingGroup.ReplaceSource(storages
                .Where(c => c.IsEmpty == false && c.Confirmed == true && c.Sent == false)
                .OrderByDescending(storage => storage.CreationTime)
                .Select(storage =>
                {
                    var document = new Document
                    {
                        Designation = $"{storage.Checklist.Designation} - {storage.GenerateDesignation(20)} - {storage.CreationTime:g}",
                        OpenAsync = () => OpenChecklistAsync(storage)
                    };

                    return document;
                })
                .ToArray());

            // Transferred means non-empty and sent, whatever the Confirmed flag says.
            ChecklistTransferredGroup.ReplaceSource(storages
                .Where(c => c.IsEmpty == false && c.Sent == true)
                .OrderByDescending(storage => storage.CreationTime)
                .Select(storage =>
                {
                    var document = new Document
                    {
                        Designation = $"{storage.Checklist.Designation} - {storage.GenerateDesignation(20)} - {storage.CreationTime:g}",
                        OpenAsync = async () =>
                        {
                            // Only storages whose Id is a CheckListId can be opened here; the id
                            // gets a new MessageGuid and a clone built with it is opened, so any
                            // resend carries a new message identity, while other ids make opening
                            // do nothing.
                            if (storage.Id is CheckListId checklistId)
                            {
                                checklistId.MessageGuid = Guid.NewGuid();
                                await OpenChecklistAsync(storage.Clone(checklistId));
                            }
                        }
                    };

                    return document;
                })
                .ToArray());

            // A null link list yields an empty group; a blank designation shows the Uri as the
            // label, but OpenAsync still receives the original designation.
            LinksGroup.ReplaceSource((configuration.LinksCommon ?? Array.Empty<IInTouchLink>())
                .Select(link => new Document
                {
                    Designation = string.IsNullOrWhiteSpace(link.Designation) == false ? link.Designation : link.Uri,
                    OpenAsync = () => ViewModelContext.NavigationService.OpenAsync(link.Designation, link.Uri)
                })
                .ToArray());

            // Removing from a snapshot array avoids changing Documents while iterating it.
            var fileContainers = Documents.ToArray();
            foreach (var container in fileContainers)
            {
                Documents.Remove(container);
            }

            // The groups are re-added in the fixed order of GetGroupedDocuments, and empty groups
            // are left out.
            var groupedDocuments = GetGroupedDocuments();
            foreach (var documentGroup in groupedDocuments)
            {
                Documents.Add(documentGroup);
            }

            await Task.CompletedTask;

            IsRefreshing = false;
        }

        IEnumerable<Utils.Extensions.SmartObservableCollection<IDocument>> GetGroupedDocuments()
        {
            // Each group is yielded only when it has entries, in the order checklists, drafts,
            // pending, transferred, links; with no configured checklists and no links, Documents
            // ends up empty.
            if (ChecklistsGroup.Any() == true)
            {
                yield return ChecklistsGroup;
            }

            if (ChecklistDraftsGroup.Any() == true)
            {
                yield return ChecklistDraftsGroup;
            }

            if (ChecklistPendingGroup.Any() == true)
            {
                yield return ChecklistPendingGroup;
            }

            if (ChecklistTransferredGroup.Any() == true)
            {
                yield return ChecklistTransferredGroup;
            }

            if (LinksGroup.Any() == true)
            {
                yield return LinksGroup;
            }
        }

        /// <summary>
        /// Opens the checklist.
        /// </summary>
        /// <param name="checklist">The checklist.</param>
        private async Task OpenChecklistAsync(IChecklist? checklist)
        {
            // Showing a configured checklist yields a storage, possibly null, which is passed on
            // for sending.
            var storage = await ViewModelContext.NavigationService.ShowChecklistAsync(checklist);

            await SendStorageAsync(storage);
        }

        /// <summary>
        /// Opens the checklist storage.
        /// </summary>
        /// <param name="checkListStorage">The check list storage.</param>
        private async Task OpenChecklistAsync(IChecklistStorage? checkListStorage)
        {
            // For an existing storage, the same storage instance is sent after the navigation call
            // completes.
            await ViewModelContext.NavigationService.ShowChecklistAsync(checkListStorage);

            await SendStorageAsync(checkListStorage);
        }

        /// <summary>
        /// Sends the storage if required by the current policy.
        /// </summary>
        /// <param name="checkListStorage">The check list storage.</param>
        private async Task SendStorageAsync(IChecklistStorage? checkListStorage)
        {
            // A null storage sends nothing and triggers no refresh.
            if (checkListStorage != null)
            {
                // The message text is the default checklist message followed by the checklist
                // designation; whether anything is actually sent is decided inside
                // SendChecklistAsync.
                await ViewModelContext.CheckListHelper.SendChecklistAsync(checkListStorage,
                    $"{Strings.General_Checklist_Default_Message}: {checkListStorage.Checklist.Designation}",
                    false,
                    false);

                // Refreshing after the send lets the storage move between the draft, pending and
                // transferred groups as its state changes.
                await DeviceEx.InvokeInBackgroundAsync(RefreshViewModelAsync);
            }
        }

        /// <summary>
        /// Runs as a message-bus callback that nothing awaits; it refreshes only while the page is
        /// in the Default view type.
        /// </summary>
        private async void OnUpdateDocuments()
        {
            if (ViewType != DocumentsViewType.Default)
            {
                return;
            }

            await DeviceEx.InvokeInBackgroundAsync(RefreshViewModelAsync);
        }
    }
}
