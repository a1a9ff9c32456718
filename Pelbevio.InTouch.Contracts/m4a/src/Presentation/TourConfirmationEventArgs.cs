/*
 * Carries an integer Id for a tour confirmation, fixed once constructed.
 */
using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class TourConfirmationEventArgs : EventArgs
    {
        public TourConfirmationEventArgs(int id)
        {
            this.Id = id;
        }

        public int Id { get; private set; }
    }
}
