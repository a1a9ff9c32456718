using System;
using System.ComponentModel;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    /// <summary>
    /// Yes/no dialog
    /// </summary>
    public interface IDialogInteraction
    {
        /// <summary>
        /// User responded with Yes or No.
        /// </summary>
        event EventHandler<CancelEventArgs> Finished;

        /// <summary>
        /// Shows the yes/no dialog
        /// </summary>
        /// <param name="questionType">The type of question that should be shown.</param>
        void Show(DialogQuestionType questionType);
    }
}
