using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Utils.Effects
{
    /// <summary>
    /// Keeps every tab of a bottom tab bar labelled and in place (platform effect "Pelbevio.NoShiftEffect").
    /// </summary>
    public class NoShiftEffect : RoutingEffect
    {
        public const string EffectId = "Pelbevio.NoShiftEffect";

        public NoShiftEffect()
            : base(EffectId)
        {
        }
    }
}
