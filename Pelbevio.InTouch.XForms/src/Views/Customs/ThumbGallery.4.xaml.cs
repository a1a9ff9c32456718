/*
 * Shows a selected downloadable image as a main card and a persisted thumbnail card, plus an
 * optional opposite image, inside a Grid. Bindable properties carry the image list, the load
 * message, the default image name and layout settings. Whenever the image list changes, the
 * property-changed override pushes the title, description, position text and sources into the
 * cards, then re-raises the computed opposite-image properties. A collection selection builds a
 * new image-list wrapper around the chosen item, and that wrapper flows back through the same
 * override. Attaching to a page hooks zoom reset and an image-updated refresh.
 */
using FFImageLoading.Forms;
using Pelbevio.InTouch.XForms.Utils.Converters;
using Pelbevio.InTouch.XForms.ViewModels.Customs;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ThumbGallery : Grid
  {
    /// <summary>
    /// Changes to this property have no callback of their own; OnPropertyChanged catches them by
    /// comparing the property name.
    /// </summary>
    public static readonly BindableProperty ImageListProperty = BindableProperty.Create(nameof(ImageList), typeof(NotifyCollectionChangedResult<DownloadableImage>), typeof(ThumbGallery), default(NotifyCollectionChangedResult<DownloadableImage>), BindingMode.OneWay);
    public static readonly BindableProperty ObjectListProperty = BindableProperty.Create(nameof(ObjectList), typeof(NotifyCollectionChangedResult<object>), typeof(ThumbGallery), default(NotifyCollectionChangedResult<object>), BindingMode.OneWay);
    public static readonly BindableProperty LoadMsgProperty = BindableProperty.Create(nameof(LoadMsg), typeof(string), typeof(ThumbGallery), default(string), BindingMode.OneWay, propertyChanged: OnLoadMsgChanged);
    /// <summary>
    /// When unset, the name falls back to "gallery_notfound_img.png". The validator rejects only an
    /// empty string, so SetValue with "" throws ArgumentException, while null passes.
    /// </summary>
    public static readonly BindableProperty DefaultImageNameProperty = BindableProperty.Create(nameof(DefaultImageName), typeof(string), typeof(ThumbGallery), "gallery_notfound_img.png", validateValue: ValidateDefImgName, defaultBindingMode: BindingMode.OneWay);
    public static readonly BindableProperty InfoTextTemplateProperty = BindableProperty.Create(nameof(InfoTextTemplate), typeof(Xamarin.Forms.DataTemplate), typeof(ThumbGallery), default(Xamarin.Forms.DataTemplate), BindingMode.OneWay);
    /// <summary>
    /// The validator parses the value's text, so any size above MaxThumbnailSizeInDp is rejected.
    /// </summary>
    public static readonly BindableProperty ThumbnailSizeProperty = BindableProperty.Create(nameof(ThumbnailSize), typeof(int), typeof(ThumbGallery), (int)CommunityToolkitExtensions.DefaultThumbnailSizeInDp, validateValue: (o, n) => int.Parse(n.ToString()) <= CommunityToolkitExtensions.MaxThumbnailSizeInDp, defaultBindingMode: BindingMode.OneWay);
    public static readonly BindableProperty ImageCardAligmentProperty = BindableProperty.Create(nameof(ImageCardAligment), typeof(ImageCardAlignment), typeof(ThumbGallery), ImageCardAlignment.Center, BindingMode.OneWay);
    /// <summary>
    /// The default is one do-nothing command instance that every gallery shares, so executing it
    /// needs no null check.
    /// </summary>
    public static readonly BindableProperty RepeatCommandProperty = BindableProperty.Create(nameof(RepeatCommand), typeof(ICommand<object?>), typeof(ThumbGallery), new Command<object?>((p) => { }), BindingMode.OneWay);

    /// <summary>
    /// This hides VisualElement.IsEnabled with a separate property that defaults to false, so
    /// setting it does not change the base enabled state.
    /// </summary>
    public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(ThumbGallery), false, BindingMode.OneWay, propertyChanged: OnIsEnabledChanged);

    public NotifyCollectionChangedResult<DownloadableImage> ImageList
    {
      get { return (NotifyCollectionChangedResult<DownloadableImage>)this.GetValue(ImageListProperty); }
      set { this.SetValue(ImageListProperty, value); }
    }

    public NotifyCollectionChangedResult<object> ObjectList
    {
      get { return (NotifyCollectionChangedResult<object>)this.GetValue(ObjectListProperty); }
      set { this.SetValue(ObjectListProperty, value); }
    }

    public string LoadMsg
    {
      get { return (string)this.GetValue(LoadMsgProperty); }
      set { this.SetValue(LoadMsgProperty, value); }
    }

    public string DefaultImageName
    {
      get { return (string)GetValue(DefaultImageNameProperty); }
      set { SetValue(DefaultImageNameProperty, value); }
    }

    public Xamarin.Forms.DataTemplate InfoTextTemplate
    {
      get { return (Xamarin.Forms.DataTemplate)GetValue(InfoTextTemplateProperty); }
      set { SetValue(InfoTextTemplateProperty, value); }
    }

    public int ThumbnailSize
    {
      get { return (int)GetValue(ThumbnailSizeProperty); }
      set { SetValue(ThumbnailSizeProperty, value); }
    }

    public ImageCardAlignment ImageCardAligment
    {
      get { return (ImageCardAlignment)GetValue(ImageCardAligmentProperty); }
      set { SetValue(ImageCardAligmentProperty, value); }
    }

    public ICommand<object?> RepeatCommand
    {
      get { return (ICommand<object?>)GetValue(RepeatCommandProperty); }
      set { SetValue(RepeatCommandProperty, value); }
    }

    public new bool IsEnabled
    {
      get { return (bool)GetValue(IsEnabledProperty); }
      set { SetValue(IsEnabledProperty, value); }
    }

    private static void OnIsEnabledChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
    }

    /// <summary>
    /// This is computed on each read and has no storage, so bindings only see changes when
    /// OnPropertyChanged is raised for it by hand. With a null list it is false and
    /// NotHasOppsiteImage is true.
    /// </summary>
    public bool HasOppsiteImage
    {
      get { return ImageList?.Item?.OppositeImageUuid is not null; }
    }

    public bool NotHasOppsiteImage
    {
      get { return ImageList?.Item?.OppositeImageUuid is null; }
    }

    public string OppositeImageTitle
    {
      get { return ImageList?.Item?.OppositeImageName ?? string.Empty; }
    }

    public string OppositeImageDescription
    {
      get { return ImageList?.Item?.OppositeImageDescription ?? string.Empty; }
    }

    public string ControlDescription
    {
      get { return (string)GetValue(ControlDescriptionProperty); }
      set { SetValue(ControlDescriptionProperty, value); }
    }

    public ThumbGallery()
    {
      InitializeComponent();
      // Raising these at construction makes bindings read the empty-list values: false, true and
      // an empty title.
      OnPropertyChanged(nameof(HasOppsiteImage));
      OnPropertyChanged(nameof(NotHasOppsiteImage));
      OnPropertyChanged(nameof(OppositeImageTitle));
    }

    /// <summary>
    /// Each instantiation builds a grid bound to the templated parent's BindingContext. The grid
    /// holds a filling ContentView with a running, semi-transparent indicator whose colour is
    /// looked up in the "Color.Accent" application resource.
    /// </summary>
    private static ControlTemplate CreateLoadingTemplate()
    {
      return new ControlTemplate(() =>
      {
        var grid = new Grid();
        grid.SetBinding(BindingContextProperty, new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
        var content = new ContentView
        {
          HorizontalOptions = LayoutOptions.FillAndExpand,
          VerticalOptions = LayoutOptions.FillAndExpand
        };
        var indicator = new ActivityIndicator
        {
          InputTransparent = true,
          Color = (Color)Application.Current.Resources["Color.Accent"],
          BackgroundColor = Color.DimGray,
          Opacity = 0.75,
          IsRunning = true
        };
        content.Content = indicator;
        grid.Children.Add(content);
        return grid;
      });
    }

    /// <summary>
    /// This runs for every property change, including the four it raises itself. Those re-entries
    /// reload the opposite image again but skip the ImageList branch because their names differ.
    /// </summary>
    protected async override void OnPropertyChanged([CallerMemberName] string? propName = null)
    {
      base.OnPropertyChanged(propName);
      if(ImageList is not null)
      {
        if(ImageList.Item is not null && ImageList.Item.OppositeImageUuid is not null)
        {
          await _image_card_opposite.SetFromSourceForceAsyncAsync(ImageList.Item.OppositeImageFullUrl);
        }
        if(propName == ImageListProperty.PropertyName)
        {
          // The cards are filled only when an item exists and the indicator has a selection (index
          // -1 means none). Otherwise the persisted card is set to index 0 and disabled.
          if(ImageList.Item is not null && Indicator is not null && Indicator!.SelectedIndex > -1)
          {
            // The next arrow shows when the last collection-view item is not an ImageCard, and the
            // back arrow when the first is not.
            Indicator.HasNextArrow = CollectionViewItems is not null && (CollectionViewItems[CollectionViewItems.Count - 1] is not Views.Customs.ImageCard);
            Indicator.HasBackArrow = CollectionViewItems is not null && (CollectionViewItems[0] is not Views.Customs.ImageCard);
            _image_card.PositionIndex = ImageList.Item.Index;
            var imageTitle = IsValidType(ImageList.Item.Name) ? ImageList.Item.Name : string.Empty;
            _image_card.Description = IsValidType(ImageList.Item.Description) ? ImageList.Item.Description : string.Empty;
            // For example, Index 0 with Total 5 gives "1/5".
            _image_card.InfoText = string.Concat(ImageList.Item.Index + 1, '/', ImageList.Item.Total);
            _image_card.Title = imageTitle;
            // The awaits run in sequence, so the persisted card is filled only after the main
            // card's full image has been set. The persisted card then takes the same texts but the
            // persistence thumbnail URL.
            await _image_card.SetFromSourceForceAsyncAsync(ImageList.Item.FullUrl);
            _image_card_persisted.PositionIndex = ImageList.Item.Index;
            _image_card_persisted.Description = _image_card.Description;
            _image_card_persisted.InfoText = string.Concat(ImageList.Item.Index + 1, '/', ImageList.Item.Total);
            _image_card_persisted.Title = imageTitle;
            await _image_card_persisted.SetFromSourceForceAsyncAsync(ImageList.Item.ThumbAsPersistenceUrl);
            // The persisted card's enabled state follows the result of copying the main card's
            // events onto it.
            _image_card_persisted.IsEnabled = Views.Customs.ImageCardExtensions.CopyEventsToImageCard(_image_card, _image_card_persisted);
          }
          else
          {
            _image_card_persisted.PositionIndex = default;
            _image_card_persisted.IsEnabled = false;
          }
          OnPropertyChanged(nameof(HasOppsiteImage));
          OnPropertyChanged(nameof(NotHasOppsiteImage));
          OnPropertyChanged(nameof(OppositeImageTitle));
          OnPropertyChanged(nameof(OppositeImageDescription));
        }
      }
    }

    /// <summary>
    /// This returns false for null, empty, or text that starts with IdConverter.Hash, so such names
    /// and descriptions are shown as empty.
    /// </summary>
    private bool IsValidType(in string value)
    {
      return value != null && value != string.Empty && !value.StartsWith(IdConverter.Hash);
    }

    private void RemoveRepeatCommand(Views.Customs.ImageCard imgCard)
    {
      if(imgCard is not null && imgCard.RepeatCommand is not null)
      {
        imgCard.RepeatCommand = null;
      }
    }

    /// <summary>
    /// Both cards lose their repeat commands before the view-model event manager, if any, gets a
    /// new ImageUpdated handler. Each call adds another handler.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      RemoveRepeatCommand(_image_card);
      RemoveRepeatCommand(_image_card_opposite);

      if(BindingContext is BaseViewModel vm)
      {
        var eventMan = vm.AppNavigationProvider.GetEventManager();
        if(eventMan is IEventManager man)
        {
          man.AddEventHandler((s, e) =>
          {
            // The refresh runs only while the gallery is visible and an item is selected. The
            // returned task is discarded, so its exceptions are not observed here.
            if(this.IsVisible && ImageList?.Item is not null)
            {
              _ = _image_card.StartRefreshImageAsync((DownloadableImage)ImageList.Item);
            }
          }, Utils.Events.ImageCachedMessage.ImageUpdated);
        }
      }
    }

    /// <summary>
    /// This finds the nearest BaseContentPage, subscribes zoom reset to its delayed-command event
    /// and removes the placeholder from the card's stack panel. It then re-runs
    /// OnBindingContextChanged so the cleanup and subscription happen again after attachment.
    /// </summary>
    protected override void OnParentSet()
    {
      base.OnParentSet();
      var parentControl = GetNearestNormalControl();
      if(parentControl is BaseContentPage page)
      {
        page.MvxPageExtras.Action.ExecuteCommandTimes += (object? sender, DelayCommandExecutedEventArgs e) =>
        {
          ResetImage();
        };
        _image_card.ParentStackPanel.Remove(_image_placeholder);
      }
      if(this.Command is null)
      {
        // A command is created only when none is set, and it raises _command_executed with null
        // arguments.
        this.Command = new Command(() =>
        {
          _command_executed?.Invoke(this, null);
        });
      }
      OnBindingContextChanged();
    }

    /// <summary>
    /// This walks the Parent chain upward and stops at the first BaseContentPage. If it reaches a
    /// null parent, the result is null.
    /// </summary>
    private BaseContentPage? GetNearestNormalControl()
    {
      var _parent = this.Parent;
      bool nearestControlFound = false;
      while(!nearestControlFound && _parent is not null)
      {
        if(_parent is BaseContentPage)
        {
          nearestControlFound = true;
        }
        else
        {
          _parent = _parent?.Parent;
        }
      }
      return _parent as BaseContentPage;
    }

    private void ResetImage()
    {
      // Zoom is reset by running the reset button's own command with a null parameter.
      this.ZoomableResetButton.Command?.Execute(null);
    }

    /// <summary>
    /// The fourth child's BindingContext, cast to a Grid, becomes visible for any message except
    /// "". A null message also counts as visible.
    /// </summary>
    protected static void OnLoadMsgChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
      if(bindable is ThumbGallery thumbGallery)
      {
        ((Grid)((Grid)thumbGallery.Children[3]).BindingContext).IsVisible = ((string)newValue!) != string.Empty;
      }
    }

    /// <summary>
    /// Only the empty string fails this check; null and any other text pass.
    /// </summary>
    private static bool ValidateDefImgName(BindableObject _, object val)
    {
      return ((string)val) != string.Empty;
    }

    private void OnCollectionViewSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      var firstItem = e.CurrentSelection.FirstOrDefault();
      var value = firstItem;
      DownloadableImage imageToSelect;
      if(value is not null)
      {
        // Any item whose exact type is not DownloadableImage is unboxed as an int index. For
        // example, 2 selects FeatureAttributes[2].
        if(firstItem.GetType() != typeof(DownloadableImage))
        {
          imageToSelect = ((DownloadableImage)FeatureAttributes[(int)value])!;
        }
        else
        {
          imageToSelect = (DownloadableImage)value;
        }

        // The list is replaced only when the selection differs from the current item. The new
        // wrapper re-enters OnPropertyChanged under the ImageList name and refreshes the cards.
        if(ImageList.Item != imageToSelect)
        {
          ImageList = new NotifyCollectionChangedResult<DownloadableImage>(imageToSelect,
            ImageList.Collection, NotifyCollectionChangedResultOperation.RaiseSelectedItemChanged);
        }
      }
      // The indicator is moved only when the selected item is an image card.
      if(firstItem is Views.Customs.ImageCard selectedCard)
      {
        Indicator?.SetCurrentItem(selectedCard);
      }
    }

    private void ZoomableView_ZoomUpdatedEvent(object? sender, System.EventArgs e)
    {
      // Re-raising IsVisible on the reset button makes its binding re-evaluate after each zoom
      // change.
      this.ZoomableResetButton?.OnPropertyChanged(nameof(this.ZoomableResetButton.IsVisible));
    }

    private void OnReloadClicked(object? sender, System.EventArgs e)
    {
      // Reload passes "onReload" through the RepeatCommandProperty's InvokeCommand helper for this
      // gallery.
      RepeatCommandProperty.InvokeCommand(this, "onReload");
    }
  }

}
