/*
 * Serves as the edit form for one item of a position. UpdateAsync hands in the position, and the
 * Position setter fills the option lists and preselections from the vehicle configuration and the
 * position's detail lines, then clears HasChanges. After that, any edit to amount, article,
 * packaging or associated station sets HasChanges and reruns Check, which updates
 * CanPositionCreated and AcceptCommand. Accept, and Close when there are changes, both show a
 * choice dialog of the action sheet items visible for the current state. Save writes the selection
 * through the tour data repository and then navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.ViewModels.Customs;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    public class AddItemViewModel : ViewModelBase, IAddItemViewModel
    {
        private int amount;
        /// <summary>
        /// The "undefined" placeholder is shared by both option lists; Check treats it as no
        /// selection and SaveAsync turns it into null.
        /// </summary>
        private string? selectedArticle = Strings.AddItem_Undefined;
        private string? selectedPackaging = Strings.AddItem_Undefined;
        private bool isSummarized = false;
        private bool canPositionCreated;
        private IStation? selectedAssociatedStation;
        private IPosition? position;

        public AddItemViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            Title = Strings.AddItem_Title;
            // Accept is enabled only while CanPositionCreated holds; Check raises ChangeCanExecute
            // right after updating that flag.
            AcceptCommand = new CustomCommand(ExecuteAcceptCommandAsync, () => CanPositionCreated);
            CloseCommand = new CustomCommand(ExecuteCloseCommandAsync);

            BuildActionSheetItems();
        }

        internal List<ActionSheetItem<IAddItemViewModel>> ActionSheetItems { get; } = new();

        public IEnumerable<string>? PackagingOptions { get; private set; }

        public IEnumerable<string>? ArticleOptions { get; private set; }

        public IEnumerable<IStation>? AssociatedStations { get; private set; }

        public string? SelectedArticle
        {
            get => this.selectedArticle;
            set => this.SetValue(ref this.selectedArticle, value);
        }

        public string? SelectedPackaging
        {
            get => this.selectedPackaging;
            set => this.SetValue(ref this.selectedPackaging, value);
        }

        public int Amount
        {
            get => this.amount;
            set => this.SetValue(ref this.amount, value);
        }

        public IStation? SelectedAssociatedStation
        {
            get => this.selectedAssociatedStation;
            set => this.SetValue(ref this.selectedAssociatedStation, value);
        }

        public ICustomCommand AcceptCommand { get; }

        public ICustomCommand CloseCommand { get; }

        public bool CanPositionCreated
        {
            get => this.canPositionCreated;
            set => this.SetValue(ref this.canPositionCreated, value);
        }

        public bool IsSummarized
        {
            get => this.isSummarized;
            set => this.SetValue(ref this.isSummarized, value);
        }

        /// <summary>
        /// Decides whether Close shows the dialog or navigates back directly.
        /// </summary>
        internal bool HasChanges { get; set; }

        private IPosition? Position
        {
            get => this.position;
            set
            {
                // Data that is not an IPosition arrives here as null and leaves the current form
                // state unchanged.
                if (value == null)
                {
                    return;
                }

                // Stays set while the fields are filled from the position; it is cleared later, on
                // the main thread, at the end of this setter.
                this.SuppressNotification = true;

                this.SetValue(ref this.position, value);

                var configuration = value.Station.Tour.Vehicle.Configuration;
                // The packaging list always starts with the placeholder so that no packaging
                // remains selectable, e.g. packages [Box, Pallet] give [Undefined, Box, Pallet];
                // articles get the placeholder only when none are configured.
                this.PackagingOptions = configuration.Packages?.Any() == true ? new[] { Strings.AddItem_Undefined }.Concat(configuration.Packages).ToArray() : new[] { Strings.AddItem_Undefined };
                this.ArticleOptions = configuration.Articles?.Any() == true ? configuration.Articles.ToArray() : new[] { Strings.AddItem_Undefined };

                var posAmount = value.Details?.Lines.FirstOrDefault(l => l.Name == "Amount")?.Value;

                var posContent = value.Details?.Lines.FirstOrDefault(l => l.Name == "Content")?.Value;
                // A missing or unknown content line falls back to the first list entry, so a
                // configured article is always preselected.
                this.SelectedArticle = this.ArticleOptions.FirstOrDefault(s => s == posContent) ?? this.ArticleOptions.ElementAt(0);

                var posPackage = value.Details?.Lines.FirstOrDefault(l => l.Name == "Package")?.Value;
                // A missing or unknown package falls back to the placeholder.
                this.SelectedPackaging = this.PackagingOptions.FirstOrDefault(s => s == posPackage) ?? Strings.AddItem_Undefined;

                // A missing or non-numeric amount gives 1 ("3" gives 3, "abc" gives 1); "0" gives
                // 0, which Check rejects.
                this.Amount = int.TryParse(posAmount, out var a) ? a : 1;

                var station = value.Station;

                // Choosing a station is required only with more than one associated station;
                // otherwise AssociatedStations keeps whatever value it had before.
                this.IsSummarized = station.AssociatedStations.Count() > 1;
                if (this.IsSummarized)
                {
                    this.AssociatedStations = station.AssociatedStations.ToArray();
                }

                // Preselects the tour's delivery station whose TaNr equals the position's
                // transport order number; this is null when none matches.
                this.SelectedAssociatedStation = value.Station.Tour.Stations.FirstOrDefault(s => s.Type == StationType.Delivery && s.TaNr == value.TransportOrderNumber);

                // Cleared after filling so that the values loaded from the position do not count
                // as user edits.
                this.HasChanges = false;

                this.Check();

                DeviceEx.InvokeOnMainThreadAsync(() => this.SuppressNotification = false, false);
            }
        }

        public override async Task UpdateAsync(object? data)
        {
            await base.UpdateAsync(data);

            this.Position = data as IPosition;
        }

        protected override void OnPropertyChanged(string? propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Only these four user-editable fields mark the form as changed and trigger
            // revalidation.
            if (propertyName is nameof(this.Amount) or nameof(this.SelectedArticle) or nameof(this.SelectedPackaging) or nameof(this.SelectedAssociatedStation))
            {
                this.HasChanges = true;

                this.Check();
            }
        }

        private void Check()
        {
            // Requires an amount of at least 1, a real article or packaging, and a station when
            // summarized. Example: Amount 2, article Undefined, packaging Box, not summarized
            // gives true; Amount 0 gives false whatever else is set.
            var canCreate = this.Amount >= 1
                            && ((!string.IsNullOrWhiteSpace(this.SelectedArticle) && this.SelectedArticle != Strings.AddItem_Undefined)
                                || (!string.IsNullOrWhiteSpace(this.SelectedPackaging) && this.SelectedPackaging != Strings.AddItem_Undefined))
                            && (!this.IsSummarized || this.SelectedAssociatedStation != null);

            this.CanPositionCreated = canCreate;

            this.AcceptCommand.ChangeCanExecute();
        }

        private async Task ExecuteAcceptCommandAsync()
        {
            // Only items whose visibility predicate holds are offered, so Save is hidden while
            // CanPositionCreated is false; a null response runs nothing.
            var dialogResponse = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Item, this.ActionSheetItems.Where(a => a.IsVisible(this)), converterFunction: a => a.Caption);

            dialogResponse?.Action(this);
        }

        private async Task ExecuteCloseCommandAsync()
        {
            // With pending changes, closing goes through the same dialog as Accept, so leaving
            // means choosing Delete or Save.
            if (this.HasChanges)
            {
                var dialogResponse = await this.ViewModelContext.NavigationService.DisplaySingleChoiceDialogAsync(Strings.Item, this.ActionSheetItems.Where(a => a.IsVisible(this)), converterFunction: a => a.Caption);

                dialogResponse?.Action(this);
                return;
            }

            await this.CloseAsync();
        }

        private Task SaveAsync()
        {
            // Position! assumes UpdateAsync has already set a position; placeholder selections are
            // passed as null.
            return this.ViewModelContext.TourDataRepository.UpdateOrderItemAsync(this.Position!, this.selectedArticle != Strings.AddItem_Undefined ? this.selectedArticle : null, this.selectedPackaging != Strings.AddItem_Undefined ? this.selectedPackaging : null, this.Amount, this.SelectedAssociatedStation);
        }

        private Task CloseAsync()
        {
            return this.ViewModelContext.NavigationService.BackAsync();
        }

        private void BuildActionSheetItems()
        {
            // Delete is always offered; it only navigates back, dropping the edits without
            // touching the repository.
            this.ActionSheetItems.Add(new ActionSheetItem<IAddItemViewModel>(Strings.Position_Delete, s => true, async (a) =>
            {
                await this.CloseAsync();
            }));
            // Save is offered only while the form is valid, and it navigates back after the
            // repository update finishes.
            this.ActionSheetItems.Add(new ActionSheetItem<IAddItemViewModel>(Strings.Position_Save, s => s.CanPositionCreated, async (a) =>
            {
                await this.SaveAsync();
                await this.CloseAsync();
            }));
        }
    }
}
