/*
 * An Image that pulses its opacity while the bindable AnimateFadeInFadeOut is true. Each instance
 * builds its own FadeInFadeOut in the constructor. The property-changed callback starts the loop
 * when the value becomes true and aborts it when the value becomes false.
 */
using Pelbevio.InTouch.XForms.Views.Effects.Animations;
using Xamarin.Forms;

namespace Pelbevio.InTouch.XForms.Views.Customs
{
    internal sealed class AnimationImage : Image
    {
        private readonly FadeInFadeOut fadeInFadeOutAnimation;

        #region Constructors
        public AnimationImage()
        {
            this.fadeInFadeOutAnimation = new FadeInFadeOut(this);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Defaults to false, so nothing animates until a binding or setter makes it true. The
        /// callback runs only when the value actually changes.
        /// </summary>
        public static readonly BindableProperty AnimateFadeInFadeOutProperty = BindableProperty.Create(nameof(AnimateFadeInFadeOut), typeof(bool), typeof(AnimationImage), false, propertyChanged: OnAnimateFadeInFadeOutChanged);

        static void OnAnimateFadeInFadeOutChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is AnimationImage image)
            {
                if (image.AnimateFadeInFadeOut)
                {
                    image.fadeInFadeOutAnimation.Start();
                }
                else
                {
                    image.fadeInFadeOutAnimation.Stop();
                }
            }
        }
        #endregion

        #region Public properties
        public bool AnimateFadeInFadeOut
        {
            get => (bool)GetValue(AnimateFadeInFadeOutProperty);
            set => SetValue(AnimateFadeInFadeOutProperty, value);
        }
        #endregion
    }
}
