using System;
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Presents the UI for loading unit entry.
    /// </summary>
    public interface ILoadingUnitsInteraction
    {
        /// <summary>
        /// Event fired when the user clicks ok.
        /// </summary>
        event EventHandler OkRequest;

        /// <summary>
        /// Event fired when the user clicks cancel.
        /// </summary>
        event EventHandler CancelRequest;

        /// <summary>
        /// Sets the loading units to be displayed.
        /// </summary>
        /// <param name="loadingUnits">The loading units to be displayed.</param>
        void SetLoadingUnits(ICollection<ILoadingUnit> loadingUnits);

        /// <summary>
        /// Gets the currently displayed loading units.
        /// </summary>
        IEnumerable<ILoadingUnit> GetLoadingUnits();
    }
}
