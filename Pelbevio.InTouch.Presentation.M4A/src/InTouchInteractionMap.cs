/*
 * Maps each presenter interaction interface to the activity that shows it. All pairs are
 * registered once, in the private constructor of the single shared instance.
 */
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Pelbevio.Mobile.Forms.M4A;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>
    /// The app's interaction map: which activity shows each interaction a presenter starts.
    /// </summary>
    public class InTouchInteractionMap : M4AInteractionMap
    {
        /// <summary>
        /// Created once with the type. Because the constructor is private, this is the only
        /// instance.
        /// </summary>
        public static InTouchInteractionMap Instance { get; } = new InTouchInteractionMap();

        private InTouchInteractionMap()
        {
            // Each call links one interaction interface to the activity class that is started for
            // it.
            RegisterActivity(typeof(IMessageInteraction), typeof(MessageActivity));
            RegisterActivity(typeof(IOptionsInteraction), typeof(OptionsActivity));
            RegisterActivity(typeof(IGeneralChecklistInteraction), typeof(GeneralChecklistActivity));
            RegisterActivity(typeof(IChecklistInteraction), typeof(ChecklistActivity));
            RegisterActivity(typeof(ISignatureInteraction), typeof(SignatureActivity));
            RegisterActivity(typeof(ILoadingUnitsInteraction), typeof(LoadingUnitsActivity));
            RegisterActivity(typeof(ITourInteraction), typeof(TourActivity));
            RegisterActivity(typeof(IStationInteraction), typeof(StationsActivity));
            RegisterActivity(typeof(IStationDetailInteraction), typeof(StationDetailsActivity));
            RegisterActivity(typeof(ICameraInteraction), typeof(CameraActivity));
            RegisterActivity(typeof(IReportInteraction), typeof(ReportActivity));
        }
    }
}
