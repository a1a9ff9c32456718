/*
 * Kinds of dialog questions. The alias names share the values of the message names, so DeclineTour
 * equals DeclineTourMessage.
 */
namespace Pelbevio.InTouch.Contracts.Presentation
{
    public enum DialogQuestionType
    {
        DeclineTourMessage,

        ResetTourMessage,

        ResetStationMessage,

        FinishTourMessage,

        FinishIncompleteTourMessage,
        DeclineTour = DeclineTourMessage,
        ResetTour = ResetTourMessage,
        FinishTour = FinishTourMessage,
        FinishTourIncomplete = FinishIncompleteTourMessage,
        /// <summary>
        /// Follows FinishTourIncomplete, whose value is 4, so Cancel is 5 and Save through Discard
        /// run from 6 to 9.
        /// </summary>
        Cancel,
        Save,
        Activate,
        Accept,
        Discard,
    }
}
