using System;
using Pelbevio.InTouch.Presentation.M4A.Views;

namespace Pelbevio.InTouch.Presentation.M4A
{
    /// <summary>What a checklist's item views ask of the screen that shows them (pictures, signature, pickers).</summary>
    public interface IChecklistEventHelper
    {
        void OpenGalleryAction(long itemNumber);

        void TakePictureAction(long itemNumber);

        void SignAction(long itemNumber);

        void OnDatePicker(DateTime dateTime, CheckListDateTimeView caller);

        void OnTimePicker(DateTime dateTime, CheckListDateTimeView caller);
    }
}
