#pragma warning disable 1591

// Made by aapt (Debian's aapt, framework-res.apk) from Resources/ and Properties/AndroidManifest.xml, the resource
// file names lower-cased and the layout names given back their case, as Xamarin.Android builds it:
//   aapt package -m -J <out> -M Properties/AndroidManifest.xml -S <Resources, names lower-cased> -I framework-res.apk
// The Xml ids are in Resource.3.Designer.cs.
namespace Pelbevio.InTouch.XForms.Droid
{
	public partial class Resource
	{
		public partial class Color
		{
			public const int colAccent = 0x7f050002;
			public const int colPrimary = 0x7f050000;
			public const int colPrimaryDark = 0x7f050001;
		}

		public partial class Drawable
		{
			public const int ic_notification = 0x7f020000;
			public const int notification_icon = 0x7f020001;
		}

		public partial class Id
		{
			public const int sliding_tabs = 0x7f120000;
			public const int toolbar = 0x7f120001;
		}

		public partial class Layout
		{
			public const int Tabbar = 0x7f040000;
			public const int Toolbar = 0x7f040001;
		}

		public partial class Mipmap
		{
			public const int appicon = 0x7f030000;
			public const int icon = 0x7f030001;
		}

		public partial class String
		{
			public const int app_name = 0x7f060000;
			public const int application_label = 0x7f060001;
			public const int service_information = 0x7f060002;
		}

		public partial class Style
		{
			public const int MainTheme = 0x7f0f00f0;
			public const int MainTheme_Dark = 0x7f0f00f1;
			public const int MainTheme_Light = 0x7f0f00f2;
			public const int MainTheme_Splash = 0x7f0f00f3;
		}
	}
}
#pragma warning restore 1591
