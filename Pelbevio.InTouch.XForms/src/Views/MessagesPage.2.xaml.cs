/*
 * Builds the chat page in code: a pull-to-refresh message list, a horizontal strip of attachments
 * to send, and an input bar whose controls switch between typing and audio recording through bound
 * view-model flags.
 */
using System;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.InTouch.XForms.Contracts;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Converter;
using Pelbevio.InTouch.XForms.Utils.UIDependetProperties;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
    /// <summary>
    /// Precode for message page.
    /// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class MessagesPage : ContentPage, IDisposable
	{
		private CollectionView Chat;

		private static Mobile.Contracts.Logger.ILog Log { get; } = LogManager.GetLogger(typeof(MessagesPage));

		public MessagesPage ()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Bindings name view-model properties but set no source, so they resolve against the
		/// page's BindingContext; swiping the record button right, left or up sends, cancels or
		/// locks a recording.
		/// </summary>
		private void InitializeComponent()
		{
			var invertedBoolConverter = new InvertedBoolConverter();

			var refreshView = new RefreshView();
			refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(IMessageListViewModel.IsRefreshing), BindingMode.TwoWay);
			refreshView.SetBinding(RefreshView.CommandProperty, nameof(IMessageListViewModel.RefreshCommand));

			this.Chat = new CollectionView();
			this.Chat.SetBinding(ItemsView.ItemsSourceProperty, nameof(IMessageListViewModel.Messages));
			refreshView.Content = this.Chat;

			var templateButton = new Button();
			templateButton.SetBinding(Button.CommandProperty, nameof(IMessageListViewModel.SelectTemplateCommand));
			templateButton.SetBinding(VisualElement.IsEnabledProperty, nameof(IMessageListViewModel.IsReadyToTypeMessage));

			var attachmentButton = new Button();
			attachmentButton.SetBinding(Button.CommandProperty, nameof(IMessageListViewModel.SelectAttachmentCommand));
			attachmentButton.SetBinding(VisualElement.IsEnabledProperty, nameof(IMessageListViewModel.IsReadyToTypeMessage));

			var recordingIndicator = new ActivityIndicator { IsRunning = true };
			recordingIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(IMessageListViewModel.IsRecordingAudio));

			var messageEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges, HorizontalOptions = LayoutOptions.FillAndExpand };
			messageEditor.SetBinding(VisualElement.IsVisibleProperty, nameof(IMessageListViewModel.IsRecordingAudio), converter: invertedBoolConverter);
			messageEditor.SetBinding(Editor.TextProperty, nameof(IMessageListViewModel.MessageText), BindingMode.TwoWay);
			messageEditor.SetBinding(VisualElement.IsEnabledProperty, nameof(IMessageListViewModel.IsReadyToTypeMessage));

			var cancelRecordingButton = new Button();
			cancelRecordingButton.SetBinding(VisualElement.IsVisibleProperty, nameof(IMessageListViewModel.AudioRecordingOnTouch));
			cancelRecordingButton.SetBinding(Button.CommandProperty, nameof(IMessageListViewModel.CancelRecordingAudioCommand));

			var sendButton = new Button();
			sendButton.SetBinding(VisualElement.IsVisibleProperty, nameof(IMessageListViewModel.AudioRecordingOnLock));
			sendButton.SetBinding(Button.CommandProperty, nameof(IMessageListViewModel.SendMessageCommand));
			sendButton.SetBinding(VisualElement.IsEnabledProperty, nameof(IMessageListViewModel.SendTextMessageEnabled));

			var recordButton = new Button();
			recordButton.SetBinding(Button.CommandProperty, nameof(IMessageListViewModel.StartRecordingAudioCommand));
			var sendSwipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
			sendSwipe.SetBinding(SwipeGestureRecognizer.CommandProperty, nameof(IMessageListViewModel.SendMessageCommand));
			var cancelSwipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
			cancelSwipe.SetBinding(SwipeGestureRecognizer.CommandProperty, nameof(IMessageListViewModel.CancelRecordingAudioCommand));
			var lockSwipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Up };
			lockSwipe.SetBinding(SwipeGestureRecognizer.CommandProperty, nameof(IMessageListViewModel.LockRecordingAudioCommand));
			recordButton.GestureRecognizers.Add(sendSwipe);
			recordButton.GestureRecognizers.Add(cancelSwipe);
			recordButton.GestureRecognizers.Add(lockSwipe);
			recordButton.SetBinding(VisualElement.IsVisibleProperty, nameof(IMessageListViewModel.SendAudioMessageEnabled));

			var lockIndicator = new BoxView { WidthRequest = 8 };
			lockIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(IMessageListViewModel.AudioRecordingOnTouch));

			var attachmentsView = new CollectionView { ItemsLayout = LinearItemsLayout.Horizontal };
			attachmentsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(IMessageListViewModel.AttachmentsToSend));

			var inputBar = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					templateButton,
					attachmentButton,
					recordingIndicator,
					messageEditor,
					cancelRecordingButton,
					sendButton,
					recordButton,
					lockIndicator,
				},
			};

			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
				},
			};
			grid.Children.Add(refreshView, 0, 0);
			grid.Children.Add(attachmentsView, 0, 1);
			grid.Children.Add(inputBar, 0, 2);

			this.Content = grid;
		}
	}
}
