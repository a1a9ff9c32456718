namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class that can be used to show a progress during long running tasks.
    /// </summary>
    public interface IProgressInteraction
    {
        /// <summary>
        /// Gets or sets the current progress.
        /// </summary>
        int Progress { get; set; }

        /// <summary>
        /// Gets or sets the text to be displayed.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Displays the dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Hides the dialog.
        /// </summary>
        void Hide();
    }
}
