using System;
using System.IO;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Represents the UI dialog that is used to insert a signature.
    /// </summary>
    public interface ISignatureInteraction : ILocalStringProvider
    {
        /// <summary>
        /// Driver has tapped the save button.
        /// </summary>
        event EventHandler SaveRequest;

        /// <summary>
        /// Driver has tapped the clear button.
        /// </summary>
        event EventHandler ClearRequest;

        /// <summary>
        /// Sets the background.
        /// </summary>
        /// <param name="path">Gets or sets the path to background image file.</param>
        /// <param name="signatureDetails">The signature details (3 lines)</param>
        void SetBackground(string path, string[] signatureDetails);

        /// <summary>
        /// Saves the signature to the specified stream.
        /// </summary>
        /// <param name="stream">Stream to save the image into.</param>
        void Save(Stream stream);
    }
}
