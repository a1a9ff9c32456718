/*
 * Builds the settings screen in code. Label styles are first added to the page resources, then a
 * scrolling stack of separator-delimited rows is assembled; most rows hold a translated header and
 * a detail label bound to the view model. Tap gestures run view-model commands, and a switch binds
 * two-way to the theme flag. Styles must be registered before labels are created, because lookups
 * check page resources before the application's.
 */
using Pelbevio.InTouch.XForms.Extensions;
using Pelbevio.InTouch.XForms.ViewModels;
using Pelbevio.InTouch.XForms.Views.Customs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views
{
	public partial class SettingsPage : ContentPage
	{
		protected override void OnParentSet()
		{
			base.OnParentSet();
		}

		private void InitializeComponent()
		{
			SetBinding(BindingContextProperty, new Binding("SettingsViewModel", source: FindResource("ViewModelFactory")));
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			Padding = (Thickness)FindResource("Padding.ContentPage.Default");

			var labelStyle = new Style(typeof(Label));
			labelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
			labelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			Resources.Add("Style.Settings.Label", labelStyle);

			var headerStyle = new Style(typeof(Label)) { BasedOn = (Style)FindResource("Style.Settings.Label") };
			headerStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("Color.Text.Primary") });
			headerStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new DynamicResource("FontSize.Medium") });
			Resources.Add("Style.Settings.Label.Header", headerStyle);

			var detailStyle = new Style(typeof(Label)) { BasedOn = (Style)FindResource("Style.Settings.Label") };
			detailStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("Color.Text.Secondary") });
			detailStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new DynamicResource("FontSize.Small") });
			Resources.Add("Style.Settings.Label.Detail", detailStyle);

			NavigationPage.SetTitleView(this, new CustomTitleView());

			var layout = new StackLayout
			{
				Spacing = 0d,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			layout.Children.Add(CreateSeparator());
			layout.Children.Add(CreateHeaderLabel("Options_Car"));
			layout.Children.Add(CreateDetailLabel("VehicleLicensePlate"));

			layout.Children.Add(CreateSeparator());
			layout.Children.Add(CreateHeaderLabel("Options_Driver"));
			layout.Children.Add(CreateDetailLabel("DriverFullName"));

			layout.Children.Add(CreateSeparator());
			layout.Children.Add(CreateHeaderLabel("Options_Version"));
			layout.Children.Add(CreateDetailLabel("ApplicationVersion"));

			layout.Children.Add(CreateSeparator());
			layout.Children.Add(CreateHeaderLabel("Options_LastSynch"));
			var lastSynchronizationLabel = CreateDetailLabel("LastSynchronizationTimestamp");
			AddTapCommand(lastSynchronizationLabel, "SynchronizationTriggerCommand");
			layout.Children.Add(lastSynchronizationLabel);

			layout.Children.Add(CreateSeparator());
			layout.Children.Add(CreateHeaderLabel("Options_LastGps"));
			var lastLocationLabel = CreateDetailLabel("LastLocation");
			AddTapCommand(lastLocationLabel, "ShowLastLocationCommand");
			layout.Children.Add(lastLocationLabel);

			layout.Children.Add(CreateSeparator());
			var privacyPolicyLabel = CreateHeaderLabel("Options_PrivacyPolicy");
			privacyPolicyLabel.TextColor = (Color)FindResource("Color.Text.Link");
			AddTapCommand(privacyPolicyLabel, "ShowPrivacyPolicyCommand");
			layout.Children.Add(privacyPolicyLabel);

			layout.Children.Add(CreateSeparator());
			var nightLayout = new StackLayout
			{
				Spacing = 0d,
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			nightLayout.Children.Add(CreateHeaderLabel("Options_Night"));
			var nightSwitch = new Switch
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand,
			};
			nightSwitch.SetBinding(Switch.IsToggledProperty, "IsUsingDarkTheme", BindingMode.TwoWay);
			nightLayout.Children.Add(nightSwitch);
			layout.Children.Add(nightLayout);

			layout.Children.Add(CreateSeparator());
			var logOutLabel = CreateHeaderLabel("Options_LogOut");
			logOutLabel.TextColor = (Color)FindResource("Color.Text.Critical");
			AddTapCommand(logOutLabel, "LogOutCommand");
			layout.Children.Add(logOutLabel);

			layout.Children.Add(CreateSeparator());

			Content = new ScrollView { Content = layout };
		}

		private object FindResource(string key)
		{
			// Page keys shadow application keys with the same name.
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			return Application.Current.Resources[key];
		}

		private static string Translate(string key)
		{
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		private BoxView CreateSeparator()
		{
			return new BoxView { Style = (Style)FindResource("Style.Separator") };
		}

		private Label CreateHeaderLabel(string textKey)
		{
			return new Label
			{
				Text = Translate(textKey),
				Style = (Style)FindResource("Style.Settings.Label.Header"),
			};
		}

		private Label CreateDetailLabel(string path)
		{
			var label = new Label();
			label.SetBinding(Label.TextProperty, path);
			// Visibility binds to the same path, so the label's display follows its own value
			// through the converter.
			label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: (IValueConverter)FindResource("StringNotEmptyConverter")));
			label.Style = (Style)FindResource("Style.Settings.Label.Detail");
			return label;
		}

		private static void AddTapCommand(View view, string commandPath)
		{
			var tapGestureRecognizer = new TapGestureRecognizer();
			// Resolved against the page's inherited BindingContext.
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
			view.GestureRecognizers.Add(tapGestureRecognizer);
		}
	}
}
