/*
 * Central navigation between the app's pages: company and vehicle login, main menu, back, tours,
 * stops, messages, scanning, checklists, loading units, signatures and attachments, plus alerts
 * and single-choice dialogs. Where a page ends with a user decision, the Task carries it. That is
 * bool for alerts and the scanning page, bool? for loading unit return and signature, the chosen
 * item for a choice dialog, and an IChecklistStorage for most checklist overloads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.XForms.Utils.Extensions;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface INavigationService
    {
        Uri InAppNavigationUri { get; set; }
        Task CompanyLoginAsync();
        Task VehicleLoginAsync();
        Task MainMenuAsync();
        Task BackAsync();
        /// <summary>
        /// Two overloads open a path, and the second also takes a title.
        /// </summary>
        Task OpenAsync(string path);
        Task OpenAsync(string title, string path);
        Task ShowMasterLabelPageAsync(string master);
        Task StopWithSsccAsync(IStation station, string code);
        /// <summary>
        /// The ShowChecklistAsync overloads differ by what the checklist is opened for; only the
        /// one taking an existing IChecklistStorage returns no result.
        /// </summary>
        Task<IChecklistStorage> ShowChecklistAsync(IChecklist checklist);
        Task ShowChecklistAsync(IChecklistStorage checklistStorage);
        Task<IChecklistStorage> ShowChecklistAsync(ITour tour, bool tourFinish);
        Task<IChecklistStorage> ShowChecklistAsync(IStation station);
        Task<IChecklistStorage> ShowChecklistAsync(IPosition position);
        Task<IChecklistStorage> ShowChecklistAsync(ISscc sscc, int ssccStatusNumber);
        Task<IChecklistStorage> ShowChecklistAsync(IStation station, IChecklist checklist);
        Task<bool> DisplayMessageAlertAsync(string title, string message);
        /// <summary>
        /// The second overload also takes the accept and cancel button texts.
        /// </summary>
        Task<bool> DisplayMessageAlertAsync(string title, string message, string accept, string cancel);
        /// <summary>
        /// showCancelButton defaults to true, and converterFunction, null by default, maps each
        /// item to a string.
        /// </summary>
        Task<T> DisplaySingleChoiceDialogAsync<T>(string title, IEnumerable<T> items, bool showCancelButton = true, Func<T, string> converterFunction = null);
        Task ToursListAsync();
        Task TourAsync(ITour tour);
        /// <summary>
        /// Returns an IStopDetailsViewModel for the station rather than a plain Task.
        /// </summary>
        Task<IStopDetailsViewModel> StopAsync(IStation station);
        Task MessagesAsync();
        Task ShowScanningTabAsync();
        Task ShowScanningModalAsync();
        Task<bool> ShowDocumentScanningPageAsync(IDocumentScanning scanning);
        Task<bool?> ShowLoadingUnitReturnAsync(IStation station);
        Task ShowOrderItemDialogAsync(IPosition position);
        Task<bool?> SignatureAsync(IStation station);
        Task<bool> DisplayConfirmationAlertAsync(string title, string message);
        /// <summary>
        /// Takes the tapped attachment together with a whole attachment collection.
        /// </summary>
        Task OpenAttachmentAsync(IAttachmentViewModel attachment, SmartObservableCollection<IAttachmentViewModel> attachments);
        Task ShowPdfDocumentAsync(IAttachmentViewModel model);
    }
}
