using System;
using System.Collections.Generic;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presentation class with selection of text templates.
    /// </summary>
    public interface ITextSelectionInteraction
    {
        /// <summary>
        /// Fired when a template is selected.
        /// </summary>
        event EventHandler<TextSelectedEventArgs> TemplateSelected;

        /// <summary>
        /// Updates the UI with a list of available templates.
        /// </summary>
        /// <param name="templates">List of templates</param>
        void Update(IEnumerable<string> templates);
    }
}
