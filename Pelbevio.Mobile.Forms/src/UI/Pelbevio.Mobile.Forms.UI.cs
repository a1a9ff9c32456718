namespace Pelbevio.Mobile.Forms.UI
{
    /// <summary>
    /// adapter item view generator
    /// </summary>
    /// <typeparam name="T">type of item</typeparam>
    /// <param name="item">item instance</param>
    /// <param name="convertView">item view container</param>
    /// <param name="newView">new view container</param>
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public delegate void ItemViewConverter<in T>(T item, global::Android.Views.View convertView, bool newView);
}
