using Autofac;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Input;
using Pelbevio.InTouch.XForms.Utils.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Utils;
using Pelbevio.InTouch.XForms.AppResources.Properties;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.ViewModels.ViewModels
{
    /// <summary>
    /// ViewModel for the attachments gallery
    /// </summary>
    /// <seealso cref="Pelbevio.InTouch.XForms.ViewModels.ViewModels.ViewModelBase" />
    /// <seealso cref="Pelbevio.InTouch.XForms.Contracts.Interfaces.IGalleryViewModel" />
    public class GalleryViewModel : ViewModelBase, IGalleryViewModel
    {
        /// <summary>
        /// The attachments
        /// </summary>
        private SmartObservableCollection<IAttachmentViewModel> attachments;

        /// <summary>
        /// The position
        /// </summary>
        private int position;

        /// <summary>
        /// The is automatic navigating animation enabled
        /// </summary>
        private bool isAutoNavigatingAnimationEnabled;

        /// <summary>
        /// Is events subscribed
        /// </summary>
        private volatile bool currentlySubscribedToAttachmentsEvents;

        /// <summary>
        /// Initializes a new instance of the <see cref="GalleryViewModel"/> class.
        /// </summary>
        /// <param name="viewModelContext">The view model context.</param>
        public GalleryViewModel(IViewModelContext viewModelContext)
            : base(viewModelContext)
        {
            this.Title = Strings.StationDetails_Label;

            this.CloseCommand = new CustomCommand(this.ExecuteCloseCommandAsync);
            this.DeleteAttachmentCommand = new CustomCommand(this.ExecuteDeleteAttachmentCommand);

            // Position changes can move the index onto a different attachment, so IsSynced is
            // re-raised whenever Position changes.
            this.PropertyChangedUpstreamDownStream.Add(nameof(this.Position), new List<string>() { nameof(this.IsSynced) });
        }

        /// <summary>
        /// Gets or sets the attachments.
        /// </summary>
        /// <value>
        /// The attachments.
        /// </value>
        public SmartObservableCollection<IAttachmentViewModel> Attachments
        {
            get
            {
                return this.attachments;
            }

            private set
            {
                this.SetValue(ref this.attachments, value, nameof(this.Attachments));
            }
        }

        /// <inheritdoc cref="IGalleryViewModel.Position"/>
        public int Position
        {
            get
            {
                // The stored index is clamped on read as well, because the collection can shrink
                // after it was set. With 3 items and position 5, this returns 2; with no items,
                // Min gives -1 and Max lifts it to 0.
                return Math.Max(0, Math.Min(this.position, (this.Attachments?.Count ?? 0) - 1));
            }

            set
            {
                // Animation is turned off around the write so a programmatic jump lands without
                // the auto-navigation animation, then it is turned back on.
                this.IsAutoNavigatingAnimationEnabled = false;
                // This clamps to 0..Count-1, so an empty or null collection stores 0.
                value = Math.Max(0, Math.Min(value, (this.Attachments?.Count ?? 0) - 1));
                this.SetValue(ref this.position, value, nameof(this.Position));
                this.IsAutoNavigatingAnimationEnabled = true;
            }
        }

        /// <summary>
        /// Gets the is automatic navigating animation enabled indicator.
        /// </summary>
        public bool IsAutoNavigatingAnimationEnabled
        {
            get
            {
                return this.isAutoNavigatingAnimationEnabled;
            }

            private set
            {
                this.SetValue(ref this.isAutoNavigatingAnimationEnabled, value, nameof(this.IsAutoNavigatingAnimationEnabled));
            }
        }

        /// <inheritdoc cref="IGalleryViewModel.IsSynced" />
        public bool IsSynced
        {
            get => this.CurrentAttachmentViewModel?.IsSynced ?? false;
        }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        public ICustomCommand CloseCommand
        {
            get;
        }

        /// <inheritdoc cref="IGalleryViewModel.DeleteAttachmentCommand"/>
        public ICustomCommand DeleteAttachmentCommand
        {
            get;
        }

        /// <summary>
        /// Gets current attachment object model instance
        /// </summary>
        private IAttachmentViewModel CurrentAttachmentViewModel
        {
            get
            {
                // Position returns 0 even when the list is empty, so emptiness has to be checked
                // before indexing.
                if (this.Attachments?.Any() != true)
                {
                    return null;
                }

                return this.Attachments[this.Position];
            }
        }

        /// <summary>
        /// Called when view model is shown.
        /// </summary>
        public override void OnShow()
        {
            // This guard makes a second OnShow a no-op, so base state and event handlers are not
            // added twice.
            if (this.IsVisible)
            {
                return;
            }

            base.OnShow();

            this.SubscribeAttachmentsEvents();
        }

        /// <summary>
        /// Called when view model is hidden.
        /// </summary>
        public override void OnHide()
        {
            // OnHide is ignored when the view is already hidden, which keeps it paired with
            // OnShow.
            if (!this.IsVisible)
            {
                return;
            }

            this.UnSubscribeAttachmentsEvents();

            base.OnHide();
        }

        /// <summary>
        /// Updates this instance with the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        public override async Task UpdateAsync(object data)
        {
            await base.UpdateAsync(data);

            if (data is ValueTuple<SmartObservableCollection<IAttachmentViewModel>, int> tuple)
            {
                // Handlers must come off the old collection and its items before the reference is
                // replaced, or the old collection would keep calling this view model.
                this.UnSubscribeAttachmentsEvents();

                this.Attachments = tuple.Item1;

                this.SubscribeAttachmentsEvents();

                // Position is set after the new collection is assigned, so the clamp uses the new
                // count.
                this.Position = tuple.Item2;
            }
        }

        /// <summary>
        /// Subscribes the attachments events.
        /// </summary>
        private void SubscribeAttachmentsEvents()
        {
            // The flag keeps the handlers from being added twice, since OnShow and UpdateAsync
            // both subscribe.
            if (this.currentlySubscribedToAttachmentsEvents)
            {
                return;
            }

            // The flag is set even when Attachments is null, so a later UpdateAsync resubscribes
            // only after its own unsubscribe clears the flag.
            this.currentlySubscribedToAttachmentsEvents = true;

            if (this.Attachments is { } attachments)
            {
                attachments.CollectionChanged += this.CollectionChanged;

                foreach (var attachment in attachments)
                {
                    attachment.PropertyChanged += this.AttachmentChanged;
                }
            }
        }

        /// <summary>
        /// Unsubscribes the attachments events.
        /// </summary>
        private void UnSubscribeAttachmentsEvents()
        {
            if (this.Attachments is { } attachments)
            {
                attachments.CollectionChanged -= this.CollectionChanged;

                foreach (var attachment in attachments)
                {
                    attachment.PropertyChanged -= this.AttachmentChanged;
                }
            }

            this.currentlySubscribedToAttachmentsEvents = false;
        }

        /// <summary>
        /// Called when collection has been changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private async void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is ObservableCollection<IAttachmentViewModel> attachments)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // A Reset usually carries no OldItems, so in that case no per-item handlers
                    // are detached here.
                    if (e.OldItems is not null)
                    {
                        foreach (var i in e.OldItems)
                        {
                            // Only the concrete AttachmentViewModel type is detached, while items
                            // are attached through the IAttachmentViewModel interface.
                            if (i is AttachmentViewModel o)
                            {
                                o.PropertyChanged -= this.AttachmentChanged;
                            }
                        }
                    }

                    this.OnPropertyChanged(nameof(this.Position));
                    this.OnPropertyChanged(nameof(this.IsSynced));

                    // The gallery closes itself once its last attachment is gone, but only while
                    // it is shown.
                    if (attachments.Count == 0 && this.IsVisible)
                    {
                        // The short delay lets the removal finish before navigating back.
                        await Task.Delay(100);
                        this.CloseCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Called when item has been changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void AttachmentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is IAttachmentViewModel attachmentViewModel)
            {
                // Only a transmission status change on the item being shown matters, because that
                // is what IsSynced reflects.
                if (attachmentViewModel == this.CurrentAttachmentViewModel && e.PropertyName == nameof(AttachmentViewModel.TransmissionStatus))
                {
                    // Attachments is re-raised so bindings that depend on the items refresh.
                    this.OnPropertyChanged(nameof(this.Attachments));
                    this.OnPropertyChanged(nameof(this.IsSynced));
                }
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        private async Task ExecuteCloseCommandAsync()
        {
            await this.ViewModelContext.NavigationService.BackAsync();
        }

        /// <summary>
        /// Deletes the current attachment if it is not synced yet.
        /// </summary>
        private void ExecuteDeleteAttachmentCommand()
        {
            // Synced attachments cannot be deleted from here; the command does nothing for them.
            if (!this.IsSynced)
            {
                var attachmentViewModel = this.CurrentAttachmentViewModel;
                if (attachmentViewModel is null)
                {
                    return;
                }

                // The collection is passed so that the item's own command can remove it. The
                // resulting CollectionChanged event then detaches it and may close the gallery.
                attachmentViewModel.RemoveAttachmentCommand.Execute(this.Attachments);
            }
        }
    }
}
