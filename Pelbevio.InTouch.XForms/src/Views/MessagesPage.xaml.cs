/*
 * Shows a chat list and handles scrolling to the newest message and press-and-hold audio recording
 * on a microphone button. A scroll request comes from the bound view model's flag, observed
 * through PageService, or from the page's own flag, which is set when the editor gains focus. Size
 * changes also retry a pending scroll. Touch events on the button feed one shared recognizer,
 * which starts recording once and maps finger movement and release to the button's commands.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Pelbevio.InTouch.XForms.AppResources;
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Effects.Touch;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Views.Customs;
using Pelbevio.InTouch.XForms.Views.Effects.Touch;
using Pelbevio.InTouch.XForms.Views.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class MessagesPage : ContentPage, IDisposable
	{
		private static Pelbevio.Mobile.Contracts.Logger.ILog Log { get; } = Pelbevio.Mobile.Common.Logger.LogManager.GetLogger(typeof(MessagesPage));

		private readonly RecordingAudioTouchRecognizer recordingAudioTouchRecognizer;
		/// <summary>
		/// Set on editor focus so that the next ScrollToEnd scrolls even if the view model has not
		/// asked. It is cleared together with the view model flag.
		/// </summary>
		private bool InternalScrollToLastMessageRequested { get; set; }

		public MessagesPage()
		{
			InitializeComponent();

			PageService.Inject(this, updateOnBindingContextPropertyChanged: UpdateOnBindingContextPropertyChanged);

			recordingAudioTouchRecognizer = new RecordingAudioTouchRecognizer();
			recordingAudioTouchRecognizer.RecordingStarted += RecordingAudioTouchRecognizerOnRecordingStarted;
		}

			public void Dispose()
		{
			recordingAudioTouchRecognizer?.Dispose();
		}

		public void ScrollToEnd()
		{
			var currentPage = (Application.Current.MainPage as MainMenuPage)?.CurrentPage
			as NavigationPage;
			var page = currentPage?.CurrentPage;
			// Only scrolls when this page is the current page of the NavigationPage inside a
			// MainMenuPage. Otherwise both flags stay set, so a later call can still honor them.
			if (page == null)
			{
				return;
			}
			if (BindingContext is IMessageListViewModel viewModel)
			{
				if (viewModel.ScrollToLastMessageRequested || InternalScrollToLastMessageRequested)
				{
					if (page == this)
					{
						var lastMessage = viewModel.Messages?.LastOrDefault();

						// The finally block clears both flags even when there is no message or
						// ScrollTo throws, so one request gives at most one scroll attempt.
						try
						{
							if (lastMessage != null)
							{
                                Chat.ScrollTo(lastMessage, position: ScrollToPosition.End, animated: true);
							}
						}
						finally
						{
							InternalScrollToLastMessageRequested = false;
							viewModel.ScrollToLastMessageRequested = false;
						}
					}
				}
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			// The focus flag is acted on only here or when the view model's flag changes.
			ScrollToEnd();
		}

		private void UpdateOnBindingContextPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(IMessageListViewModel.ScrollToLastMessageRequested))
			{
				ScrollToEnd();
			}
		}

		private void RecordingAudioTouchRecognizerOnRecordingStarted(object sender, AudioRecordingButton args)
		{
			// Guards against starting the commands and the recognizer a second time while a
			// recording is active.
			if (!recordingAudioTouchRecognizer.IsRecording)
			{
				args.LongPressStartCommand?.Execute(args.LongPressStartCommandParameter);
				recordingAudioTouchRecognizer.Start();
			}
		}

		private void OnMircophoneTouched(object sender, TouchActionEventArgs args)
		{
			var button = sender as AudioRecordingButton;
			if (button == null)
			{
				return;
			}

			Log.Debug("OnMircophoneTouched " + args.Type);

			switch (args.Type)
			{
				case TouchActionType.Entered:
					recordingAudioTouchRecognizer.SetupRecordingFingerPosition(button, args.Location);
					break;
				case TouchActionType.Moved:
					if (recordingAudioTouchRecognizer.IsRecording)
					{
						// Cancel is checked on X and lock on Y independently, so one move can run
						// both commands.
						if (recordingAudioTouchRecognizer.TouchMovedToCancelAudioRecording(args.Location.X))
						{
							button.LongPressMovedLeftCommand?.Execute(button.LongPressMovedLeftCommandParameter);
						}

						if (recordingAudioTouchRecognizer.TouchMovedToLockAudioRecording(args.Location.Y))
						{
							button.LongPressMovedUpCommand?.Execute(button.LongPressMovedUpCommandParameter);
						}
					}

					break;
				case TouchActionType.Released:
					if (recordingAudioTouchRecognizer.IsRecordingAudioWhileTouch())
					{
						button.LongPressEndCommand?.Execute(button.LongPressEndCommandParameter);
					}

					// Stop runs on every release, whether or not a recording was active.
					recordingAudioTouchRecognizer.Stop();
					break;
			}
		}

		private void OnEditorFocused(object sender, FocusEventArgs e)
		{
			if (sender is ExtendedEditor entry && entry.IsFocused)
			{
				InternalScrollToLastMessageRequested = true;
			}
		}
	}

}
