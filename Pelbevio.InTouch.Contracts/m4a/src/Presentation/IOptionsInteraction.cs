using System;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the options dialog.
    /// </summary>
    public interface IOptionsInteraction
    {
        /// <summary>
        /// Fired when the user requests to go to the main menu.
        /// </summary>
        event EventHandler HomeRequest;

        /// <summary>
        /// Fired when the user requests to increse the sound level.
        /// </summary>
        event EventHandler SoundUp;

        /// <summary>
        /// Fired when the user requests to decrease sound level.
        /// </summary>
        event EventHandler SoundDown;

        /// <summary>
        /// Fired when the user requests to increse the brightness level.
        /// </summary>
        event EventHandler BrightnessUp;

        /// <summary>
        /// Fired when the user requests to decrease brightness level.
        /// </summary>
        event EventHandler BrightnessDown;

        /// <summary>
        /// Fired when changing the keyboard setting.
        /// </summary>
        event EventHandler<ValueEventArgs<bool>> ActivateKeyboard;

        /// <summary>
        /// Gets or sets wether the keyboard is activated.
        /// </summary>
        bool KeyboardActivated { get; set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Sets the sound level.
        /// </summary>
        /// <param name="level">The sound level to be set.</param>
        void SoundLevel(int level);

        /// <summary>
        /// Sets the brightness level.
        /// </summary>
        /// <param name="level">The brightness level to be set.</param>
        void BrightnessLevel(int level);

        /// <summary>
        /// Shows basic information.
        /// </summary>
        /// <param name="driver">The driver.</param>
        /// <param name="vehicle">The vehicle.</param>
        /// <param name="version">The software version.</param>
        /// <param name="syncTime">The last sync time.</param>
        void ShowInformation(string driver, string vehicle, string version, DateTime syncTime);

        /// <summary>
        /// Shows gps information.
        /// </summary>
        /// <param name="position">The position that contains all information</param>
        void ShowGpsInformation(IGpsPosition position);
    }
}
