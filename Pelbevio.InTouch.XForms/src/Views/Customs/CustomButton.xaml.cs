/*
 * Declares a reusable button as a Grid whose look, content, tap and long-press commands and
 * enabled state are exposed as bindable properties, so pages can set or bind them from XAML. Each
 * property is registered once as a static BindableProperty with its default, and a matching CLR
 * property reads and writes it through GetValue and SetValue. The constructor builds the child
 * elements declared in the markup for this partial class, so the instance holds those elements as
 * soon as it is constructed.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomButton : Grid
    {
        /// <summary>
        /// The three colour properties default to Color.Transparent, so a button with none of them
        /// set draws no fill, text colour or border colour of its own.
        /// </summary>
        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create(
            "ButtonBackgroundColor",
            typeof(Color),
            typeof(CustomButton),
            Color.Transparent);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            "TextColor",
            typeof(Color),
            typeof(CustomButton),
            Color.Transparent);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            "BorderColor",
            typeof(Color),
            typeof(CustomButton),
            Color.Transparent);

        /// <summary>
        /// No default is given, so Xamarin.Forms uses default(double), 0.0; that keeps the (double)
        /// cast in the BorderWidth getter valid before any value is set.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            "BorderWidth",
            typeof(double),
            typeof(CustomButton));

        /// <summary>
        /// Width and height both default to 20.0, so an image shown with neither set is requested
        /// at 20 by 20 units.
        /// </summary>
        public static readonly BindableProperty ImageWidthRequestProperty = BindableProperty.Create(
            "ImageWidthRequest",
            typeof(double),
            typeof(CustomButton),
            20.0);

        public static readonly BindableProperty ImageHeightRequestProperty = BindableProperty.Create(
            "ImageHeightRequest",
            typeof(double),
            typeof(CustomButton),
            20.0);

        /// <summary>
        /// The defaults Start and Center ask for an image aligned to the leading edge and centred
        /// vertically within the space it is given.
        /// </summary>
        public static readonly BindableProperty ImageHorizontalOptionsProperty = BindableProperty.Create(
            "ImageHorizontalOptions",
            typeof(LayoutOptions),
            typeof(CustomButton),
            LayoutOptions.Start);

        public static readonly BindableProperty ImageVerticalOptionsProperty = BindableProperty.Create(
            "ImageVerticalOptions",
            typeof(LayoutOptions),
            typeof(CustomButton),
            LayoutOptions.Center);

        /// <summary>
        /// With no default, the padding starts as a zero Thickness on all four sides.
        /// </summary>
        public static readonly BindableProperty ButtonPaddingProperty = BindableProperty.Create(
                    "ButtonPadding",
                    typeof(Thickness),
                    typeof(CustomButton));

        public static readonly BindableProperty IsFlatButtonProperty = BindableProperty.Create(
            "IsFlatButton",
            typeof(bool),
            typeof(CustomButton),
            false);

        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            "ImageSource",
            typeof(ImageSource),
            typeof(CustomButton));

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(CustomButton));

        /// <summary>
        /// The type is ICustomCommand rather than ICommand, so any value set or bound here must
        /// implement that interface. SetValue rejects a value of another type instead of storing
        /// it.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(ICustomCommand),
            typeof(CustomButton));

        /// <summary>
        /// Declared as object, so any value, including null, can be passed along with the command.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            "CommandParameter",
            typeof(object),
            typeof(CustomButton));

        /// <summary>
        /// This pair works the same way as Command and CommandParameter but is stored separately,
        /// so tap and long press can use different commands and arguments.
        /// </summary>
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(
                    "LongPressCommand",
                    typeof(ICustomCommand),
                    typeof(CustomButton));

        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.Create(
            "LongPressCommandParameter",
            typeof(object),
            typeof(CustomButton));

        /// <summary>
        /// The default is true, so a button with no value set starts enabled. This is the only bool
        /// here that starts true, because IsFlatButton defaults to false.
        /// </summary>
        public static readonly BindableProperty IsButtonEnabledProperty = BindableProperty.Create(
            "IsButtonEnabled",
            typeof(bool),
            typeof(CustomButton),
            true);

        public CustomButton()
        {
            // Must run before the instance is used, since it creates the child elements declared
            // in markup for this class.
            InitializeComponent();
        }

        /// <summary>
        /// Each wrapper below only forwards to GetValue or SetValue. Bindings and XAML-set values
        /// go through the BindableProperty and skip these setters, so reactions to a change belong
        /// in a property-changed callback, not here.
        /// </summary>
        public Color ButtonBackgroundColor
        {
            // The cast is safe because the property is registered as Color with a Color default,
            // so GetValue never returns null here.
            get { return (Color)GetValue(ButtonBackgroundColorProperty); }
            set { SetValue(ButtonBackgroundColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public double ImageWidthRequest
        {
            get { return (double)GetValue(ImageWidthRequestProperty); }
            set { SetValue(ImageWidthRequestProperty, value); }
        }

        public double ImageHeightRequest
        {
            get { return (double)GetValue(ImageHeightRequestProperty); }
            set { SetValue(ImageHeightRequestProperty, value); }
        }

        public LayoutOptions ImageHorizontalOptions
        {
            get { return (LayoutOptions)GetValue(ImageHorizontalOptionsProperty); }
            set { SetValue(ImageHorizontalOptionsProperty, value); }
        }

        public LayoutOptions ImageVerticalOptions
        {
            get { return (LayoutOptions)GetValue(ImageVerticalOptionsProperty); }
            set { SetValue(ImageVerticalOptionsProperty, value); }
        }

        public Thickness ButtonPadding
        {
            get { return (Thickness)GetValue(ButtonPaddingProperty); }
            set { SetValue(ButtonPaddingProperty, value); }
        }

        public bool IsFlatButton
        {
            get { return (bool)GetValue(IsFlatButtonProperty); }
            set { SetValue(IsFlatButtonProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Text has no default and starts as null, as do ImageSource, both commands and both
        /// parameters.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICustomCommand Command
        {
            get { return (ICustomCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ICustomCommand LongPressCommand
        {
            get { return (ICustomCommand)GetValue(LongPressCommandProperty); }
            set { SetValue(LongPressCommandProperty, value); }
        }

        public object LongPressCommandParameter
        {
            get { return GetValue(LongPressCommandParameterProperty); }
            set { SetValue(LongPressCommandParameterProperty, value); }
        }

        /// <summary>
        /// This is read and written through its own property, which is separate from the IsEnabled
        /// property that Grid inherits.
        /// </summary>
        public bool IsButtonEnabled
        {
            get { return (bool)GetValue(IsButtonEnabledProperty); }
            set { SetValue(IsButtonEnabledProperty, value); }
        }
    }
}
