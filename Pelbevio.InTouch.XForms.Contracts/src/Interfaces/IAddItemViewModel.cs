/*
 * Contract for adding an item. The user picks one of the AssociatedStations, an article from
 * ArticleOptions, a packaging from PackagingOptions and an Amount. AcceptCommand or CloseCommand
 * then ends the step, and IsSummarized and CanPositionCreated are read-only flags the view can
 * bind to.
 */
using System.Collections.Generic;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IAddItemViewModel : IViewModelBase
    {
        IEnumerable<IStation> AssociatedStations { get; }
        IStation SelectedAssociatedStation { get; set; }
        IEnumerable<string> ArticleOptions { get; }
        string SelectedArticle { get; set; }
        IEnumerable<string> PackagingOptions { get; }
        string SelectedPackaging { get; set; }
        int Amount { get; set; }
        bool IsSummarized { get; }
        bool CanPositionCreated { get; }
        ICustomCommand AcceptCommand { get; }
        ICustomCommand CloseCommand { get; }
    }
}
