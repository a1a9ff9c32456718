using System;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	/// <summary>
	/// The event arguments for the TourConfirmationChanged event.
	/// </summary>
	internal sealed class TourConfirmationEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new instance of the <see cref="TourConfirmationEventArgs"/> class.
		/// </summary>
		/// <param name="id">The tour id for which the confirmation changed.</param>
		public TourConfirmationEventArgs(int id)
		{
			this.Id = id;
		}

		/// <summary>
		/// The tour id of the corresponding tour.
		/// </summary>
		public int Id { get; }
	}
}
