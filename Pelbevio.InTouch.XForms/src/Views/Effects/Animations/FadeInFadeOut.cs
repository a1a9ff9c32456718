/*
 * Drives a looping opacity pulse on one element. The constructor builds a single two-part
 * animation once. Start commits it under a fixed name with a repeat callback that always returns
 * true, and Stop aborts it by that same name.
 */
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Effects.Animations
{
    internal class FadeInFadeOut
    {
        #region Private constants
        private const string FadeOutFadeInAnimationName = "FadeInFadeOut";
        private const uint AnimationRate = 16U;
        /// <summary>
        /// One cycle in milliseconds, split evenly between 500 ms fading in and 500 ms fading out,
        /// with a frame every 16 ms.
        /// </summary>
        private const uint AnimationLength = 1000U;
        #endregion

        #region Private fields
        private Animation fadeOutFadeInAnimation;
        private readonly VisualElement visualElement;
        #endregion

        #region Constructors
        public FadeInFadeOut(VisualElement element)
        {
            this.visualElement = element;

            this.SetupFadeOutFadeInAnimation();
        }
        #endregion

        #region Public methods
        public void Start()
        {
            this.fadeOutFadeInAnimation.Commit(this.visualElement, FadeOutFadeInAnimationName, AnimationRate, AnimationLength, repeat: () => true);
        }

        public void Stop()
        {
            this.visualElement.AbortAnimation(FadeOutFadeInAnimationName);
        }
        #endregion

        #region Private methods
        private void SetupFadeOutFadeInAnimation()
        {
            // The two children cover the first and second halves of the parent's progress. At 250
            // ms into a cycle the parent is at 0.25, so the fade-in child is halfway through its
            // own 0 to 1 range.
            this.fadeOutFadeInAnimation = new Animation
            {
                { 0.0, 0.5, new Animation(v => this.visualElement.Opacity = v, 0.0, 1.0, Easing.CubicOut) },
                { 0.5, 1.0, new Animation(v => this.visualElement.Opacity = v, 1.0, 0.0, Easing.CubicIn) }
            };
        }
        #endregion
    }
}
