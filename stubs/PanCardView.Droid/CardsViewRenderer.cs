// Stand-in for PanCardView's Android renderer: Preserve only keeps the real renderer from being linked away.
namespace PanCardView.Droid
{
    public static class CardsViewRenderer
    {
        public static void Preserve()
        {
        }
    }
}
