/*
 * Builds a stop position's panel entirely in code, showing or hiding each part through bindings on
 * the BindingContext: the line values header with an edit button, an inline or dialog checklist,
 * an overs toggle, and the package code and overs lists.
 */
using Pelbevio.InTouch.XForms.Contracts.Interfaces;
using Pelbevio.InTouch.XForms.Extensions;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views.Customs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Stop
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StopItemPositionsView : StackLayout
	{
		public StopItemPositionsView()
		{
			// The entire visual tree comes from this call alone, so nothing is shown unless it
			// runs.
			this.InitializeComponent();
		}

		/// <summary>
		/// Builds the panel in code; the SSCC template loaders receive parentValues, so SsccCodes
		/// and SsccOverCodes must be assigned before their templates.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = Application.Current.Resources;

			ImageSource CreateIcon(string source, string tintColorKey)
			{
				var extension = new ImageResourceExtension
				{
					Source = source,
					TintColor = (Color)resources[tintColorKey],
					ResourceType = ImageResourceExtension.ImageResourceType.Svg,
				};
				return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
			}

			this.SetDynamicResource(MarginProperty, "Margin.StopView.Default");
			this.Spacing = 2d;

			// Position details
			var positionLayout = new StackLayout { Padding = new Thickness(0d), Margin = new Thickness(0d), Spacing = 0d };
			positionLayout.SetBinding(IsVisibleProperty, new Binding("OptionalSsccViewActive", BindingMode.OneWay, (IValueConverter)resources["InverseBooleanConverter"]));

			var headerGrid = new Grid { ColumnSpacing = 0d, RowSpacing = 0d };
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var lineValuesLabel = new HtmlLabel { HorizontalOptions = LayoutOptions.StartAndExpand, LineBreakMode = LineBreakMode.CharacterWrap };
			Grid.SetRow(lineValuesLabel, 0);
			Grid.SetColumn(lineValuesLabel, 0);
			lineValuesLabel.SetBinding(Label.TextProperty, new Binding("LineValues", BindingMode.OneWay, (IValueConverter)resources["ListToHtmlDataConverter"]));
			lineValuesLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Small");
			lineValuesLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Secondary");
			headerGrid.Children.Add(lineValuesLabel);

			var editButton = new CustomButton();
			Grid.SetRow(editButton, 0);
			Grid.SetColumn(editButton, 1);
			editButton.ImageSource = CreateIcon("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-context.svg", "Color.Text.Primary");
			editButton.SetValue(CustomButton.IsFlatButtonProperty, true);
			editButton.WidthRequest = (double)resources["Dimension.Icon.Square.Small"];
			editButton.HeightRequest = (double)resources["Dimension.Icon.Square.Small"];
			editButton.HorizontalOptions = LayoutOptions.End;
			editButton.ImageWidthRequest = (double)resources["Dimension.Icon.Square.Small"];
			editButton.ImageHeightRequest = (double)resources["Dimension.Icon.Square.Small"];
			editButton.SetValue(CustomButton.ImageHorizontalOptionsProperty, LayoutOptions.Center);
			editButton.SetValue(CustomButton.ImageVerticalOptionsProperty, LayoutOptions.Center);
			editButton.SetBinding(IsVisibleProperty, new Binding("IsEditAllowed", BindingMode.OneWay));
			editButton.SetBinding(CustomButton.CommandProperty, new Binding("ShowEditCommand"));
			headerGrid.Children.Add(editButton);

			positionLayout.Children.Add(headerGrid);

			// Checklist shown inline
			var checklistLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
			checklistLayout.SetBinding(IsVisibleProperty, new Binding("ShowChecklistUnderPosition", BindingMode.OneWay));
			var checklistView = new ChecklistView();
			checklistView.SetBinding(BindingContextProperty, new Binding("ChecklistViewModel"));
			checklistLayout.Children.Add(checklistView);
			positionLayout.Children.Add(checklistLayout);

			// Checklist opened in a separate dialog
			var checklistButton = new CustomButton { HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0d, 2d, 0d, 2d) };
			checklistButton.SetBinding(CustomButton.TextProperty, new Binding("ChecklistDesignation", BindingMode.OneWay));
			checklistButton.SetDynamicResource(CustomButton.TextColorProperty, "Color.Text.Primary");
			checklistButton.SetDynamicResource(BackgroundColorProperty, "Color.Background");
			checklistButton.SetValue(CustomButton.BorderWidthProperty, 2d);
			checklistButton.SetBinding(IsVisibleProperty, new Binding("OpenChecklistInSeparateDialog", BindingMode.OneWay));
			checklistButton.SetBinding(CustomButton.CommandProperty, new Binding("OpenChecklistCommand", BindingMode.OneWay));
			checklistButton.SetValue(CustomButton.ButtonPaddingProperty, new Thickness(10d, 10d, 10d, 10d));
			checklistButton.SetBinding(CustomButton.BorderColorProperty, new Binding("ChecklistBorderColor", BindingMode.OneWay));

			var checklistValidTrigger = new DataTrigger(typeof(CustomButton)) { Binding = new Binding("IsChecklistValid"), Value = "True" };
			checklistValidTrigger.Setters.Add(new Setter
			{
				Property = CustomButton.ImageSourceProperty,
				Value = CreateIcon("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-check-regular.svg", "Color.Accent"),
			});
			checklistButton.Triggers.Add(checklistValidTrigger);
			positionLayout.Children.Add(checklistButton);

			this.Children.Add(positionLayout);

			// Toggle for adding overs
			var oversButton = new CustomButton();
			oversButton.SetValue(CustomButton.IsFlatButtonProperty, true);
			oversButton.WidthRequest = (double)resources["Dimension.Icon.Square.Small"];
			oversButton.HeightRequest = (double)resources["Dimension.Icon.Square.Small"];
			oversButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
			oversButton.ImageWidthRequest = (double)resources["Dimension.Icon.Square.Small"];
			oversButton.ImageHeightRequest = (double)resources["Dimension.Icon.Square.Small"];
			oversButton.SetValue(CustomButton.ImageHorizontalOptionsProperty, LayoutOptions.Center);
			oversButton.SetBinding(IsVisibleProperty, new Binding("IsAddingOversAllowed", BindingMode.OneWay));
			oversButton.SetBinding(CustomButton.CommandProperty, new Binding("ToggleAddingOversCommand"));

			var notAddingOversTrigger = new DataTrigger(typeof(CustomButton)) { Binding = new Binding("IsAddingOvers"), Value = "False" };
			notAddingOversTrigger.Setters.Add(new Setter
			{
				Property = CustomButton.ImageSourceProperty,
				Value = CreateIcon("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-add-outlined-regular.svg", "Color.Accent"),
			});
			oversButton.Triggers.Add(notAddingOversTrigger);

			var addingOversTrigger = new DataTrigger(typeof(CustomButton)) { Binding = new Binding("IsAddingOvers"), Value = "True" };
			addingOversTrigger.Setters.Add(new Setter
			{
				Property = CustomButton.ImageSourceProperty,
				Value = CreateIcon("Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-circle-multiply-outlined-regular.svg", "Color.Accent"),
			});
			oversButton.Triggers.Add(addingOversTrigger);

			this.Children.Add(oversButton);

			// Package codes and overs
			var ssccLayout = new StackLayout { Spacing = 0d, Padding = new Thickness(2d, 0d, 2d, 0d) };
			ssccLayout.SetBinding(IsVisibleProperty, new Binding("HasSsccs", BindingMode.OneWay));

			var codesFrame = new Frame { Padding = new Thickness(2d) };
			codesFrame.SetDynamicResource(BackgroundColorProperty, "Color.Sscc.Frame.Background");
			codesFrame.SetDynamicResource(Frame.BorderColorProperty, "Color.Separator");
			codesFrame.SetBinding(IsVisibleProperty, new Binding("Codes", BindingMode.OneWay, (IValueConverter)resources["CollectionNotEmptyConverter"]));

			SsccCodes = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d, StyleId = "SsccCodes" };
			SsccCodes.SetBinding(CustomBindableLayout.ItemsSourceProperty, new Binding("Codes", BindingMode.OneWay));
			SsccCodes.SetBinding(IsVisibleProperty, new Binding("HasSsccs", BindingMode.OneWay));
			var codesTemplateLoader = new SsccCodeTemplate { root = this };
			var codesTemplate = new DataTemplate(codesTemplateLoader.LoadDataTemplate);
			codesTemplateLoader.parentValues = new object[] { codesTemplate, SsccCodes, codesFrame, ssccLayout, this };
			SsccCodes.SetValue(CustomBindableLayout.ItemTemplateProperty, codesTemplate);
			codesFrame.Content = SsccCodes;
			ssccLayout.Children.Add(codesFrame);

			var oversLabel = new Label
			{
				Text = (string)((IMarkupExtension)new TranslateExtension { Text = "StationDetail_SSCCs_Overs" }).ProvideValue(null),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(0d, 5d, 0d, 5d),
			};
			oversLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Small");
			oversLabel.SetBinding(IsVisibleProperty, new Binding("Overs", BindingMode.OneWay, (IValueConverter)resources["CollectionNotEmptyConverter"]));
			ssccLayout.Children.Add(oversLabel);

			var oversFrame = new Frame { Padding = new Thickness(2d) };
			oversFrame.SetDynamicResource(BackgroundColorProperty, "Color.Sscc.Frame.Background");
			oversFrame.SetDynamicResource(Frame.BorderColorProperty, "Color.Separator");
			oversFrame.SetBinding(IsVisibleProperty, new Binding("Overs", BindingMode.OneWay, (IValueConverter)resources["CollectionNotEmptyConverter"]));

			SsccOverCodes = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d, StyleId = "SsccOverCodes" };
			SsccOverCodes.SetBinding(CustomBindableLayout.ItemsSourceProperty, new Binding("Overs", BindingMode.OneWay));
			SsccOverCodes.SetBinding(IsVisibleProperty, new Binding("HasSsccs", BindingMode.OneWay));
			var oversTemplateLoader = new SsccOverTemplate { root = this };
			var oversTemplate = new DataTemplate(oversTemplateLoader.LoadDataTemplate);
			oversTemplateLoader.parentValues = new object[] { oversTemplate, SsccOverCodes, oversFrame, ssccLayout, this };
			SsccOverCodes.SetValue(CustomBindableLayout.ItemTemplateProperty, oversTemplate);
			oversFrame.Content = SsccOverCodes;
			ssccLayout.Children.Add(oversFrame);

			this.Children.Add(ssccLayout);
		}
	}
}
