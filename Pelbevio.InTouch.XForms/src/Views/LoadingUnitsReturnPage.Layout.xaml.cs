/*
 * Builds the page in code: a loading-unit list, a signature pad footer, and a confirm button
 * styled and enabled by IsValid.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Extensions;
using Pelbevio.InTouch.XForms.Utils.Converters;
using Pelbevio.InTouch.XForms.Utils.Extensions;
using Pelbevio.InTouch.XForms.Utils.Views;
using Pelbevio.InTouch.XForms.Views.Customs;

namespace Pelbevio.InTouch.XForms.Views
{
    public partial class LoadingUnitsReturnPage : ContentPage
    {
        /// <summary>
        /// FindResource checks the page dictionary first, then application resources, so a key
        /// found in neither throws.
        /// </summary>
        private void InitializeComponent()
        {
            T FindResource<T>(string key)
            {
                if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
                {
                    return (T)value;
                }

                return (T)Application.Current.Resources[key];
            }

            string Translate(string key) => (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);

            var resources = new ResourceDictionary();
            this.Resources = resources;
            resources.Add("ChecklistStateToButtonStyleConverter", new BooleanToResourceConverter<Style>
            {
                DictionaryKeyTrue = "Style.Button.Colored.Positive",
                DictionaryKeyFalse = "Style.Button.Disabled",
                DefaultValue = FindResource<Style>("Style.Button.Colored.Positive"),
            });

            this.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var titleView = new CustomTitleView();
            titleView.SetValue(CustomTitleView.IsSubtitleVisibleProperty, false);

            var cancelItem = new CustomToolbarItem
            {
                Text = Translate("Dialog_Cancel"),
                ImageSource = (ImageSource)((IMarkupExtension)new ImageResourceExtension
                {
                    Source = "Pelbevio.InTouch.XForms.AppResources.Assets.Images.intouch-icon-multiply-light.svg",
                    ResourceType = ImageResourceExtension.ImageResourceType.Svg,
                }).ProvideValue(null),
            };
            cancelItem.SetValue(CustomToolbarItem.OrderProperty, ToolbarItemOrder.Primary);
            cancelItem.SetValue(CustomToolbarItem.PositionProperty, ToolbarItemPosition.Right);
            cancelItem.SetBinding(CustomToolbarItem.CommandProperty, new Binding("CancelCommand"));

            var toolbarItems = new List<CustomToolbarItem> { cancelItem };
            titleView.SetValue(CustomTitleView.ToolbarItemsProperty, toolbarItems);
            this.SetValue(NavigationPage.TitleViewProperty, titleView);

            var collectionView = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
            };
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("LoadingUnits"));

            var headerLabel = new Label
            {
                Text = Translate("LoadingUnitReturn_Footer"),
                HorizontalTextAlignment = TextAlignment.Center,
            };
            headerLabel.SetDynamicResource(Label.TextColorProperty, "Color.Text.Primary");
            headerLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Small");
            collectionView.Header = headerLabel;

            var itemTemplate = new DataTemplate();
            var loadingUnitTemplate = new LoadingUnitTemplate
            {
                parentValues = new object[] { itemTemplate, collectionView, this },
                root = this,
            };
            ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = loadingUnitTemplate.LoadDataTemplate;
            collectionView.ItemTemplate = itemTemplate;

            var footer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var signatureLayout = new StackLayout
            {
                Padding = new Thickness(0),
            };
            signatureLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("SignatureVisible", BindingMode.OneWay));

            var resetSignatureTap = new TapGestureRecognizer();
            resetSignatureTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ResetSignatureCommand"));

            var resetSignatureLabel = new Label
            {
                Text = Translate("Signature_Reset"),
                TextColor = FindResource<Color>("Color.Accent"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                MinimumWidthRequest = 150,
            };
            resetSignatureLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Small");
            resetSignatureLabel.GestureRecognizers.Add(resetSignatureTap);
            signatureLayout.Children.Add(resetSignatureLabel);

            var sketchPad = new SketchPad
            {
                VerticalOptions = LayoutOptions.Center,
                Brush = FindResource<Pelbevio.InTouch.XForms.Utils.Drawing.Brush>("Drawing.Brush.Signature"),
                Margin = new Thickness(5, 0, 5, 0),
            };
            this.SketchPad = sketchPad;
            sketchPad.SetBinding(SketchPad.BackgroundImageProperty, new Binding("BackgroundImage", BindingMode.OneWay, FindResource<IValueConverter>("SignatureBackgroundImageConverter")));
            sketchPad.SetBinding(SketchPad.DisabledBackgroundImageProperty, new Binding("DisabledBackgroundImage", BindingMode.OneWay));
            sketchPad.SetBinding(SketchPad.OptionalPromptProperty, new Binding("OptionalPrompt", BindingMode.OneWay));
            sketchPad.SetBinding(SketchPad.IsEnabledProperty, new Binding("SignatureEnabled"));
            sketchPad.SetBinding(SketchPad.IsBlankProperty, new Binding("IsBlank", BindingMode.OneWayToSource));
            sketchPad.SetBinding(SketchPad.SketchProperty, new Binding("Sketch"));
            signatureLayout.Children.Add(sketchPad);

            var usageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = FindResource<Color>("Color.Text.Disabled"),
                Text = Translate("Signature_Usage_Clarification"),
            };
            usageLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize.Micro");
            signatureLayout.Children.Add(usageLabel);
            footer.Children.Add(signatureLayout);

            var doneButton = new Button
            {
                Text = Translate("LoadingUnitReturn_Done"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 5),
            };
            doneButton.SetBinding(VisualElement.StyleProperty, new Binding("IsValid", converter: FindResource<IValueConverter>("ChecklistStateToButtonStyleConverter")));
            doneButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsValid", BindingMode.OneWay));
            doneButton.SetBinding(Button.CommandProperty, new Binding("ConfirmLoadingUnitsCommand"));
            footer.Children.Add(doneButton);

            collectionView.Footer = footer;
            this.Content = collectionView;
        }
    }
}
