/*
 * Shows a button that opens a popup menu of template strings and raises TemplateSelected with the
 * string the user picks. The button stays hidden until a non-empty list is set. The popup is built
 * on first click and then reused, and setting new items discards it so the next click rebuilds it
 * from the current array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Pelbevio.InTouch.Presentation.M4A
{
  public class TemplateSelectionInteraction : Contracts.Presentation.ITextSelectionInteraction
  {
    public event EventHandler<Pelbevio.InTouch.Contracts.Presentation.TextSelectedEventArgs> TemplateSelected;
    private readonly Context context;
    private readonly ImageButton templateButton;
    private PopupMenu templatesPopupMenu;
    private string[] templates = new string[0];

    public TemplateSelectionInteraction (Context context, ImageButton templateButton)
    {
      this.context = context;
      this.templateButton = templateButton;
      this.templateButton.Click += new EventHandler(this.InfoClick);
      // Hidden until SetItems supplies at least one template.
      this.templateButton.Visibility = ViewStates.Gone;
    }

    public void SetItems (string[] newTemplates) {
      this.templates = newTemplates ?? new string[0];
      // Dropping the cached menu forces InfoClick to rebuild it, so menu ids keep matching the new
      // array.
      this.templatesPopupMenu = (PopupMenu) null;
      if (this.templateButton == null)
        return;
      this.templateButton.Visibility = this.templates != null && this.templates.Length != 0 ? ViewStates.Visible : ViewStates.Gone;
    }

    public void Update (IEnumerable<string> templatesEnumerable) {
      string[] array = (templatesEnumerable ?? Enumerable.Empty<string>()).ToArray<string>();
      bool flag = array.Length != this.templates.Length;
      // Compares element by element, so an unchanged list keeps the existing menu instead of
      // rebuilding it.
      for (int index = 0; !flag && index < this.templates.Length; ++index)
        flag = this.templates[index] != array[index];
      if (!flag)
        return;
      this.SetItems(array);
    }

    private void ItemSelected (object sender, PopupMenu.MenuItemClickEventArgs menuItemClickEventArgs) {
      if (this.TemplateSelected == null)
        return;
      // Menu ids are offset by one, so with ["A","B"] the item with id 2 maps to templates[1],
      // which is "B".
      this.TemplateSelected((object) this, new Pelbevio.InTouch.Contracts.Presentation.TextSelectedEventArgs(this.templates[menuItemClickEventArgs.Item.ItemId - 1]));
    }

    private void InfoClick (object sender, EventArgs e) {
      if (this.templatesPopupMenu == null)
      {
        this.templatesPopupMenu = new PopupMenu(this.context, (View) this.templateButton);
        for (int index = 0; index < this.templates.Length; ++index)
          this.templatesPopupMenu.Menu.Add(0, 1 + index, 0, this.templates[index]);
        this.templatesPopupMenu.MenuItemClick += new EventHandler<PopupMenu.MenuItemClickEventArgs>(this.ItemSelected);
      }
      this.templatesPopupMenu.Show();
    }
  }
}
