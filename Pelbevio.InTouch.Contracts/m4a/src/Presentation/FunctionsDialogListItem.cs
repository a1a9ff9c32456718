/*
 * One entry of a functions dialog list: an id, numeric and text display names, an icon number and
 * a request code.
 */
namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class FunctionsDialogListItem
    {
        public long Id { get; set; }

        public int DisplayName { get; set; }

        public string DisplayNameText { get; set; }

        public int IconId { get; set; }

        public FunctionsDialogRequestCode Code { get; set; }
    }
}
