/*
 * Carries the settings of one toolbar item: text, image, command and parameter, visibility, order,
 * priority, position and whether it hides the back button. It has no behavior of its own. Being a
 * BindableObject lets each value be bound from XAML.
 */
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Utils.Interfaces;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    /// <summary>
    /// A toolbar item that <see cref="CustomTitleView"/> shows as a button (primary order) or in its
    /// overflow dialog (secondary order); it takes the title view's binding context.
    /// </summary>
    public class CustomToolbarItem : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomToolbarItem));
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomToolbarItem));
        /// <summary>
        /// Typed as ICustomCommand rather than ICommand, so only that command type fits here.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICustomCommand), typeof(CustomToolbarItem));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CustomToolbarItem));
        /// <summary>
        /// Items are visible unless this is bound or set to false.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(CustomToolbarItem), true);
        /// <summary>
        /// Default order unless set; primary and secondary decide button or overflow placement.
        /// </summary>
        public static readonly BindableProperty OrderProperty = BindableProperty.Create(nameof(Order), typeof(ToolbarItemOrder), typeof(CustomToolbarItem), ToolbarItemOrder.Default);
        /// <summary>
        /// All items start at priority 0, so items left at the default share the same rank.
        /// </summary>
        public static readonly BindableProperty PriorityProperty = BindableProperty.Create(nameof(Priority), typeof(int), typeof(CustomToolbarItem), 0);
        /// <summary>
        /// The default position applies until a left or other position is chosen.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(ToolbarItemPosition), typeof(CustomToolbarItem), ToolbarItemPosition.Default);
        /// <summary>
        /// Off by default, so the back button stays unless an item asks to replace it.
        /// </summary>
        public static readonly BindableProperty HideBackButtonProperty = BindableProperty.Create(nameof(HideBackButton), typeof(bool), typeof(CustomToolbarItem), false);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

        /// <summary>
        /// Bindings must supply an ICustomCommand; the getter casts to that type.
        /// </summary>
        public ICustomCommand Command { get => (ICustomCommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

        public ToolbarItemOrder Order { get => (ToolbarItemOrder)GetValue(OrderProperty); set => SetValue(OrderProperty, value); }

        /// <summary>Lower values are placed first.</summary>
        public int Priority { get => (int)GetValue(PriorityProperty); set => SetValue(PriorityProperty, value); }

        /// <summary>
        /// Read together with HideBackButton to decide whether an item replaces the back button.
        /// </summary>
        public ToolbarItemPosition Position { get => (ToolbarItemPosition)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        /// <summary>A left item with this set takes the back button's place.</summary>
        public bool HideBackButton { get => (bool)GetValue(HideBackButtonProperty); set => SetValue(HideBackButtonProperty, value); }
    }
}
