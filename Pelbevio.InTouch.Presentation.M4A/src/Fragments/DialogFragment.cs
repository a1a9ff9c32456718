/*
 * Shows modal yes/no questions. Show picks a title and message string pair for the question type
 * and builds a non-cancelable AlertDialog, which it keeps in the alert field. Yes, No and the back
 * button each end in OnFinished, which first dismisses the dialog through Hide and then raises
 * Finished. The CancelEventArgs passed to Finished has Cancel set to false only for Yes. Hide
 * clears the field, so a later Hide does nothing until Show creates a new dialog.
 */
namespace Pelbevio.InTouch.Presentation.M4A.Fragments
{
    using System;

    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Widget;
    using Android.Runtime;

    using Pelbevio.InTouch.Contracts.Presentation;
    using Pelbevio.Mobile.Common.Logger;
    using Pelbevio.Mobile.Contracts.Logger;

    using DialogInteraction = Pelbevio.InTouch.Contracts.Presentation.IDialogInteraction;

    using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

    internal class DialogFragment : Fragment, DialogInteraction
    {
        /// <summary>
        /// Set by Show and cleared by Hide, so it is non-null only while a question is on screen.
        /// </summary>
        private AlertDialog alert;

        public event EventHandler<CancelEventArgs> Finished;

        public void Hide()
        {
            if (alert != null)
            {
                alert.Dismiss();
                alert = null;
            }
        }

        /// <summary>
        /// Treats back as a No answer: the dialog is cancelled and Finished is raised with Cancel
        /// set to true. The method returns false.
        /// </summary>
        public bool OnBackPressed()
        {
            //no back button when dialog fragment is shown;
            alert.Cancel();

            this.OnFinished(new CancelEventArgs(true));

            return false;
        }

        /// <summary>
        /// Each listed type maps to one title resource and one message resource. Any other value
        /// throws InvalidEnumArgumentException before a dialog is built, which leaves alert
        /// unchanged.
        /// </summary>
        public void Show(DialogQuestionType type)
        {
            int titleResource;
            int messageResource;

            switch (type)
            {
                case DialogQuestionType.Save:
                    titleResource = Resource.String.Dialog_Question_SavePosition_Title;
                    messageResource = Resource.String.Dialog_Question_SavePosition_Message;
                    break;
                case DialogQuestionType.Activate:
                    titleResource = Resource.String.Dialog_Question_Activate_Title;
                    messageResource = Resource.String.Dialog_Question_Activate_Message;
                    break;
                case DialogQuestionType.Accept:
                    titleResource = Resource.String.Dialog_Question_Accept_Title;
                    messageResource = Resource.String.Dialog_Question_Accept_Message;
                    break;
                case DialogQuestionType.Cancel:
                    titleResource = Resource.String.Dialog_Question_Cancel_Title;
                    messageResource = Resource.String.Dialog_Question_Cancel_Message;
                    break;
                case DialogQuestionType.Discard:
                    titleResource = Resource.String.Dialog_Question_Discard_Title;
                    messageResource = Resource.String.Dialog_Question_Discard_Message;
                    break;
                case DialogQuestionType.DeclineTourMessage:
                    titleResource = Resource.String.Dialog_DeclineTourMessage_Caption;
                    messageResource = Resource.String.Dialog_DeclineTourMessage_Text;
                    break;
                case DialogQuestionType.ResetTourMessage:
                    titleResource = Resource.String.Dialog_ResetTourMessage_Caption;
                    messageResource = Resource.String.Dialog_ResetTourMessage_Text;
                    break;
                case DialogQuestionType.ResetStationMessage:
                    titleResource = Resource.String.Dialog_ResetStationMessage_Caption;
                    messageResource = Resource.String.Dialog_ResetStationMessage_Text;
                    break;
                case DialogQuestionType.FinishTourMessage:
                    titleResource = Resource.String.Dialog_FinishTourMessage_Caption;
                    messageResource = Resource.String.Dialog_FinishTourMessage_Text;
                    break;
                case DialogQuestionType.FinishIncompleteTourMessage:
                    titleResource = Resource.String.Dialog_FinishIncompleteTourMessage_Caption;
                    messageResource = Resource.String.Dialog_FinishIncompleteTourMessage_Text;
                    break;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("Unknown message");
            }

            // SetCancelable(false) keeps outside touches and the back key from closing the dialog
            // on their own, so the answer comes through one of the two buttons or through
            // OnBackPressed.
            alert = new AlertDialog.Builder(this.Activity, PreferenceManager.Instance.AlertTheme)
                .SetTitle(titleResource)
                .SetMessage(messageResource)
                .SetCancelable(false)
                .SetNegativeButton(Resource.String.Dialog_No, this.DialogNoClicked)
                .SetPositiveButton(Resource.String.Dialog_Yes, this.DialogYesClicked)
                .Show();
        }

        private void DialogYesClicked(object sender, EventArgs e)
        {
            this.OnFinished(new CancelEventArgs(false));
        }

        private void DialogNoClicked(object sender, EventArgs e)
        {
            this.OnFinished(new CancelEventArgs(true));
        }

        /// <summary>
        /// Hides before raising Finished, so a handler that calls Show again gets a fresh dialog
        /// that this Hide call does not dismiss.
        /// </summary>
        private void OnFinished(CancelEventArgs cancelEventArgs)
        {
            this.Hide();
                
            if (this.Finished != null)
            {
                this.Finished(this, cancelEventArgs);
            }
        }
    }
}
