/*
 * Defines a reusable Grid that exposes a company name, a logo image, a detail line and their
 * sizing and spacing as bindable properties, so pages can set or bind them in XAML. Each CLR
 * property is only a typed wrapper over GetValue and SetValue on its static BindableProperty, so
 * values live in the bindable-property system rather than in private fields. The constructor
 * builds the children declared in the partial class's compiled XAML.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using Pelbevio.InTouch.XForms.Utils.Utilities.Dictionary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyLogoView : Grid
    {
        /// <summary>
        /// No default value is given, so the name stays null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty CompanyNameProperty = BindableProperty.Create(
                nameof(CompanyName),
                typeof(string),
                typeof(CompanyLogoView));

        /// <summary>
        /// The default is read from the application's resources once, when the type's static fields
        /// first initialize. Application.Current must already exist at that moment, and later
        /// changes to the resource do not alter the default.
        /// </summary>
        public static readonly BindableProperty CompanyNameFontSizeProperty = BindableProperty.Create(
                nameof(CompanyNameFontSize),
                typeof(double),
                typeof(CompanyLogoView),
                DictionaryUtility.ResolveValueFromDictionary<double>(Application.Current.Resources, "FontSize.Medium", 14d));

        /// <summary>
        /// Like CompanyName, the image source has no default and is null until assigned.
        /// </summary>
        public static readonly BindableProperty CompanyImageSourceProperty = BindableProperty.Create(
               nameof(CompanyImageSource),
               typeof(ImageSource),
               typeof(CompanyLogoView));

        /// <summary>
        /// Height and width requests both default to 72, which gives a square logo unless either
        /// one is overridden.
        /// </summary>
        public static readonly BindableProperty CompanyImageHeightRequestProperty = BindableProperty.Create(
               nameof(CompanyImageHeightRequest),
               typeof(double),
               typeof(CompanyLogoView),
               72d);

        public static readonly BindableProperty CompanyImageWidthRequestProperty = BindableProperty.Create(
               nameof(CompanyImageWidthRequest),
               typeof(double),
               typeof(CompanyLogoView),
               72d);

        public static readonly BindableProperty DetailTextProperty = BindableProperty.Create(
               nameof(DetailText),
               typeof(string),
               typeof(CompanyLogoView));

        /// <summary>
        /// FontSize.Small is resolved in the same once-only way as the company-name size.
        /// </summary>
        public static readonly BindableProperty DetailTextFontSizeProperty = BindableProperty.Create(
               nameof(DetailTextFontSize),
               typeof(double),
               typeof(CompanyLogoView),
               DictionaryUtility.ResolveValueFromDictionary<double>(Application.Current.Resources, "FontSize.Small", 14d));

        /// <summary>
        /// Thickness(0, 0) sets all four sides to zero.
        /// </summary>
        public static readonly BindableProperty TextLayoutMarginProperty = BindableProperty.Create(
               nameof(TextLayoutMargin),
               typeof(Thickness),
               typeof(CompanyLogoView),
               new Thickness(0, 0));

        public static readonly BindableProperty TextLayoutSpacingProperty = BindableProperty.Create(
               nameof(TextLayoutSpacing),
               typeof(double),
               typeof(CompanyLogoView),
               0d);

        public CompanyLogoView()
        {
            // This must run before any child element is touched, because the children are created
            // from the compiled XAML here.
            InitializeComponent();
        }

        public string CompanyName
        {
            get => (string)GetValue(CompanyNameProperty);
            set => SetValue(CompanyNameProperty, value);
        }

        public double CompanyNameFontSize
        {
            // GetValue returns whichever value currently applies, whether set, bound, styled or
            // the default.
            get => (double)GetValue(CompanyNameFontSizeProperty);
            set => SetValue(CompanyNameFontSizeProperty, value);
        }

        public ImageSource CompanyImageSource
        {
            get => (ImageSource)GetValue(CompanyImageSourceProperty);
            set => SetValue(CompanyImageSourceProperty, value);
        }

        public double CompanyImageHeightRequest
        {
            get => (double)GetValue(CompanyImageHeightRequestProperty);
            set => SetValue(CompanyImageHeightRequestProperty, value);
        }

        public double CompanyImageWidthRequest
        {
            get => (double)GetValue(CompanyImageWidthRequestProperty);
            set => SetValue(CompanyImageWidthRequestProperty, value);
        }

        public string DetailText
        {
            get => (string)GetValue(DetailTextProperty);
            set => SetValue(DetailTextProperty, value);
        }

        public double DetailTextFontSize
        {
            get => (double)GetValue(DetailTextFontSizeProperty);
            set => SetValue(DetailTextFontSizeProperty, value);
        }

        public Thickness TextLayoutMargin
        {
            // Thickness is a struct, so the getter returns a copy. Changing one side of it has no
            // effect on the view unless the whole value is assigned back.
            get => (Thickness)GetValue(TextLayoutMarginProperty);
            set => SetValue(TextLayoutMarginProperty, value);
        }

        public double TextLayoutSpacing
        {
            get => (double)GetValue(TextLayoutSpacingProperty);
            set => SetValue(TextLayoutSpacingProperty, value);
        }
    }
}
