using System;
using System.Collections.Generic;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class for the problem selection dialog.
    /// </summary>
    public interface IProblemSelectionInteraction
    {
        /// <summary>
        /// Fired when the user requests to go back to the main menu.
        /// </summary>
        event EventHandler HomeRequest;

        /// <summary>
        /// Fired when the user requests to go back to the reporting dialog.
        /// </summary>
        event EventHandler BackRequest;

        /// <summary>
        /// Fired when the user selects one template to be displayed in the reporting dialog.
        /// </summary>
        event EventHandler<TextSelectedEventArgs> TemplateSelected;

        /// <summary>
        /// Gets or sets the text of the back button. Should be read from the app config and set before showing the dialog.
        /// </summary>
        string BackText { get; set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        void Show();

        /// <summary>
        /// Updates the list of available templates.
        /// </summary>
        /// <param name="templates">The templates to display.</param>
        void Update(IEnumerable<string> templates);
    }
}
