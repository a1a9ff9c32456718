/*
 * Drives an editor for a multi-page document scan. UpdateAsync receives an IDocumentScanning,
 * copies its pages into the bindable Pages collection and runs document detection, ending in the
 * Review state. The add, replace and remove commands get images from the camera or gallery through
 * the navigation service and attachments factory, change the scanning's pages, then resync Pages
 * and CurrentPosition; the state is Idle while detection runs. CurrentPosition is the one place
 * that chooses CurrentPage, and it clamps the index to the page range. Save and cancel complete
 * the Result task with true or false after a confirmation and navigate back, so UpdateAsync must
 * have run first to create that task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using PanCardView.Extensions;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using System.Collections.Generic;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// A view model for images.
    /// </summary>
    public class DocumentScanningViewModel : ViewModelBase, IDocumentScanningViewModel
    {
        /// <summary>
        /// The backing field for <see cref="Scanning"/>.
        /// </summary>
        private IDocumentScanning scanning;

        /// <summary>
        /// Field for <see cref="Result"/>.
        /// </summary>
        private TaskCompletionSource<bool> internalResult;

        /// <summary>
        /// The backing field for <see cref="CurrentPage"/>.
        /// </summary>
        private IDocumentPage currentPage;

        /// <summary>
        /// Field for <see cref="DocumentScanningState"/>.
        /// </summary>
        private DocumentScanningState documentScanningState;

        /// <summary>
        /// Current position.
        /// </summary>
        private int currentPosition;

        /// <summary>
        /// The last selection in the document media source dialog.
        /// </summary>
        private DocumentPageSource lastSelection;

        /// <summary>
        /// Gets the pages.
        /// </summary>
        public SmartObservableCollection<IDocumentPage> Pages { get; } = new SmartObservableCollection<IDocumentPage>();

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public DocumentScanningViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            this.AddCommand = new CustomCommand(this.AddAsync);
            this.ReplaceCommand = new CustomCommand(this.ReplaceAsync);
            this.RemoveCommand = new CustomCommand(this.RemoveAsync);
            // The command goes through the DocumentScanningState setter, so the requests
            // Correction and Revert are mapped there and are never stored as they are.
            this.ChangeDocumentScanningStateCommand = new CustomCommand<DocumentScanningState>(s => this.DocumentScanningState = s);
            this.SaveCommand = new CustomCommand(this.SaveAsync);
            this.CancelCommand = new CustomCommand(this.CancelAsync);
            this.SelectPageCommand = new CustomCommand<IDocumentPage>(this.SelectPage);
        }

        /// <inheritdoc />
        public Task<bool> Result => this.internalResult?.Task;

        /// <summary>
        /// Gets or sets the document scanning state.
        /// </summary>
        public DocumentScanningState DocumentScanningState
        {
            get => this.documentScanningState;
            private set
            {
                // Correction and Revert both end in Review; Revert first restores the current page
                // from the snapshot taken on entering Automatic. Any other value, such as Idle or
                // Review, is stored as given.
                var newState = value;

                switch (newState)
                {
                    case DocumentScanningState.Automatic:
                        // Entering Automatic takes a snapshot of the current page, which a later
                        // Revert rolls back to; with no current page nothing is saved.
                        this.CurrentPage?.SaveState();
                        break;

                    case DocumentScanningState.Correction:
                        newState = DocumentScanningState.Review;
                        break;

                    case DocumentScanningState.Revert:
                        newState = DocumentScanningState.Review;
                        this.CurrentPage?.RestoreState();
                        break;
                }

                this.SetValue(ref this.documentScanningState, newState);
            }
        }

        /// <inheritdoc />
        public IDocumentScanning Scanning
        {
            get => this.scanning;
            private set => this.SetValue(ref this.scanning, value);
        }

        /// <inheritdoc />
        public int CurrentPosition
        {
            get => this.currentPosition;
            set
            {
                var newValue = value;
                IDocumentPage newPage = null;

                // With no pages, the value is stored without clamping and CurrentPage becomes
                // null.
                if (this.Pages.Any())
                {
                    // Example with 3 pages: 5 becomes 2 and -1 becomes 0. Callers may pass an
                    // index that is out of range, such as the index of a page just removed, and
                    // still land on an existing page.
                    newValue = Math.Max(0, Math.Min(newValue, this.Pages.Count - 1));
                    newPage = this.Pages[newValue];
                }

                this.SetValue(ref this.currentPosition, newValue);
                this.CurrentPage = newPage;
            }
        }

        /// <inheritdoc />
        public IDocumentPage CurrentPage
        {
            get => this.currentPage;
            private set => this.SetValue(ref this.currentPage, value);
        }

        /// <inheritdoc />
        public ICustomCommand AddCommand { get; }

        /// <inheritdoc />
        public ICustomCommand ReplaceCommand { get; }

        /// <inheritdoc />
        public ICustomCommand RemoveCommand { get; }

        /// <inheritdoc />
        public ICustomCommand<DocumentScanningState> ChangeDocumentScanningStateCommand { get; }

        /// <inheritdoc />
        public ICustomCommand SaveCommand { get; }

        /// <inheritdoc />
        public ICustomCommand CancelCommand { get; }

        /// <inheritdoc />
        public ICustomCommand SelectPageCommand { get; }

        /// <inheritdoc />
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            // Each update resets the state to Idle and creates a new completion source, so Result
            // describes only the scanning passed in this call.
            this.DocumentScanningState = DocumentScanningState.Idle;
            this.Scanning = data as IDocumentScanning;
            this.internalResult = new TaskCompletionSource<bool>();

            // Page syncing and detection are queued on the main thread and not awaited, so
            // UpdateAsync returns before detection ends; the state stays Idle until
            // DetectDocumentsAsync sets Review.
            DeviceEx.InvokeOnMainThreadAsync(async () =>
            {
                await this.UpdatePagesAsync(0);
                await this.DetectDocumentsAsync();
            });
        }

        /// <summary>
        /// Detect documents and set the scanning state.
        /// </summary>
        private async Task DetectDocumentsAsync()
        {
            await this.Scanning.DetectDocumentsAsync();
            this.DocumentScanningState = DocumentScanningState.Review;
        }

        /// <summary>
        /// Updates the collection.
        /// </summary>
        /// <param name="index">The current index to jump to.</param>
        private async Task UpdatePagesAsync(int index)
        {
            // Pages is brought in line with the scanning's list before the position is set, so the
            // clamp in CurrentPosition works on the new count.
            await this.Pages.UpdateAsync(this.Scanning?.Pages, false);
            this.CurrentPosition = index;
        }

        /// <summary>
        /// Selects the page and updates the current position.
        /// </summary>
        /// <param name="page">The selected page.</param>
        private void SelectPage(IDocumentPage page)
        {
            if (page == null)
            {
                return;
            }

            // The index found for the page still goes through the clamp in CurrentPosition.
            this.CurrentPosition = this.Pages.FindIndex(page);
        }

        /// <summary>
        /// Add page.
        /// </summary>
        private async Task AddAsync()
        {
            // If the dialog is dismissed, the result is empty and nothing is added. Otherwise each
            // file is added in turn, and its detection finishes before the next file starts.
            var files = await this.ChooseSourceAsync(Strings.Document_Scanning_Add_Page_Title);

            foreach (var file in files)
            {
                // ChooseSourceAsync set lastSelection to the source these files came from.
                await this.AddInternalAsync(file, this.lastSelection);
            }
        }

        /// <summary>
        /// Replace page.
        /// </summary>
        private async Task ReplaceAsync()
        {
            if (this.CurrentPage == null)
            {
                return;
            }

            // Replacing skips the dialog and reuses the current page's source: a camera page is
            // retaken with the camera, and any other page gets a single gallery image. Only the
            // first file is used.
            var file = await this.ChooseSourceAsync(Strings.Document_Scanning_Replace_Page_Title, true, true);
            await this.ReplaceInternalAsync(file.FirstOrDefault());
        }

        /// <summary>
        /// Add a page and detect document.
        /// </summary>
        /// <param name="mediaFile">The selected media file.</param>
        /// <param name="documentPageSource">The selected media source.</param>
        private async Task AddInternalAsync(ICrossMediaFile mediaFile, DocumentPageSource documentPageSource)
        {
            // A file with no path, as when a capture is cancelled, is ignored.
            if (string.IsNullOrWhiteSpace(mediaFile?.Path))
            {
                return;
            }

            var newPage = this.Scanning.AddPage(mediaFile, documentPageSource);
            // The view jumps to the last index of the scanning's pages.
            await this.UpdatePagesAsync(this.Scanning.Pages.Count - 1);
            // Idle during detection and Review after it, the same pattern as in
            // ReplaceInternalAsync and DetectDocumentsAsync.
            this.DocumentScanningState = DocumentScanningState.Idle;
            await newPage.DetectDocumentAsync();
            this.DocumentScanningState = DocumentScanningState.Review;
        }

        /// <summary>
        /// Replace a page and detect document.
        /// </summary>
        /// <param name="mediaFile">The selected media file.</param>
        private async Task ReplaceInternalAsync(ICrossMediaFile mediaFile)
        {
            if (string.IsNullOrWhiteSpace(mediaFile?.Path))
            {
                return;
            }

            // The page keeps its place in the list but takes the new image. Its filter is reset so
            // that settings made for the old image do not carry over.
            this.CurrentPage.Update(mediaFile);
            this.CurrentPage.PageFilter.Reset();
            this.DocumentScanningState = DocumentScanningState.Idle;
            await this.CurrentPage.DetectDocumentAsync();
            this.DocumentScanningState = DocumentScanningState.Review;

            // CurrentPage still holds the same page object, so the change is announced here to
            // make bindings read the updated page again.
            this.OnPropertyChanged(nameof(this.CurrentPage));
        }

        /// <summary>
        /// Remove page.
        /// </summary>
        private async Task RemoveAsync()
        {
            // A scanning always keeps at least one page, so removal is refused when only one page
            // is left.
            if (this.CurrentPage == null || this.Scanning.Pages.Count <= 1)
            {
                return;
            }

            var approved = await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Document_Scanning_Remove_Title, Strings.Document_Scanning_Remove_Confirmation);
            if (approved)
            {
                var currentPage = this.CurrentPage;
                // The index from the scanning's list is used for both lists, which relies on Pages
                // having the same order after UpdatePagesAsync. Example: removing index 2 of 3
                // pages leaves 2 pages, and the clamp moves the view to index 1; removing index 0
                // shows the page that followed it.
                var currentIndex = this.Scanning.Pages.IndexOf(currentPage);
                this.Scanning.RemovePageAt(currentIndex);
                this.Pages.RemoveAt(currentIndex);
                this.CurrentPosition = currentIndex;

                // The removed page is disposed only once it is out of both lists and no longer
                // current.
                DeviceEx.DisposeSafely(currentPage);
                this.DocumentScanningState = DocumentScanningState.Review;
            }
        }

        /// <summary>
        /// Choose a source and return the selected files.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="useLastSelection">Use the last selection and skip dialog.</param>
        /// <param name="singleFile">Only single file selection.</param>
        /// <returns>The selected files or nothing if user aborted.</returns>
        private async Task<IEnumerable<ICrossMediaFile>> ChooseSourceAsync(string title, bool useLastSelection = false, bool singleFile = false)
        {
            // This default is kept only when useLastSelection skips the dialog. A current page
            // from the camera, or no current page at all, means camera; any other source means
            // gallery.
            var selection = (this.CurrentPage?.DocumentPageSource ?? DocumentPageSource.Camera) == DocumentPageSource.Camera
                ? Strings.Document_Scanning_Camera
                : Strings.Document_Scanning_Gallery;

            if (!useLastSelection)
            {
                // The answer is compared with the same two strings below; an empty or whitespace
                // answer, as when the dialog is dismissed, returns no files.
                selection = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(title, new[] { Strings.Document_Scanning_Camera, Strings.Document_Scanning_Gallery });
            }

            if (!string.IsNullOrWhiteSpace(selection))
            {
                var mediaFiles = new List<ICrossMediaFile>();
                if (selection == Strings.Document_Scanning_Camera)
                {
                    this.lastSelection = DocumentPageSource.Camera;
                    // A scanning with no DocumentCategoryId passes 0. The camera gives one file,
                    // which AddInternalAsync and ReplaceInternalAsync skip if it has no path.
                    mediaFiles.Add(await this.ViewModelContext.AttachmentsFactory.TakePictureAsync(null, this.Scanning.DocumentCategoryId ?? 0));
                }
                else if (selection == Strings.Document_Scanning_Gallery)
                {
                    this.lastSelection = DocumentPageSource.PhotoLibrary;

                    // singleFile limits the gallery to one picture, as ReplaceAsync needs;
                    // AddAsync can receive several.
                    if (singleFile)
                    {
                        mediaFiles.Add(await this.ViewModelContext.AttachmentsFactory.PickGalleryPictureAsync(null, this.Scanning.DocumentCategoryId ?? 0));
                    }
                    else
                    {
                        mediaFiles.AddRange(await this.ViewModelContext.AttachmentsFactory.PickGalleryPicturesAsync(null, this.Scanning.DocumentCategoryId ?? 0));
                    }
                }
                else
                {
                    return Enumerable.Empty<ICrossMediaFile>();
                }

                return mediaFiles;
            }

            return Enumerable.Empty<ICrossMediaFile>();
        }

        /// <summary>
        /// Save changes and quit.
        /// </summary>
        private async Task SaveAsync()
        {
            if (await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Document_Scanning_Save_Title, Strings.Document_Scanning_Save_Confirmation))
            {
                // Completing Result before navigating back lets the awaiting caller continue.
                // SetResult throws if the task is already complete, so only the first confirmed
                // save or cancel after an UpdateAsync can succeed.
                this.internalResult.SetResult(true);
                await this.BackAsync();
            }
        }

        /// <summary>
        /// Cancel the changes and quit.
        /// </summary>
        private async Task CancelAsync()
        {
            if (await this.ViewModelContext.NavigationService.DisplayConfirmationAlertAsync(Strings.Document_Scanning_Cancel_Title, Strings.Document_Scanning_Cancel_Confirmation))
            {
                // Cancel completes Result with false, which tells the caller to discard the
                // changes.
                this.internalResult.SetResult(false);
                await this.BackAsync();
            }
        }

        /// <summary>
        /// Go back to previous page.
        /// </summary>
        private Task BackAsync() => this.ViewModelContext.NavigationService.BackAsync();
    }
}
