/*
 * Derives a station's status flow from the user rights in an IInTouchConfiguration. GetUserRight
 * maps each status to its right, GetNextStatus uses it to walk forward past Hidden steps, and
 * GetLastStatus picks the highest step that is not Hidden. Work steps count only for Loading and
 * Unloading stations, so other types go from Arrived straight to Departed. The overloads without a
 * station type use Loading. A null configuration makes every status Editable and the last status
 * Departed.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	/// <summary>
	/// Contains logic for configuration
	/// </summary>
	public static class InTouchConfigurationExtensions
	{
		/// <summary>
		/// Returns the negation of StrictStatusOrder.
		/// </summary>
		public static bool GetStrictStatusOrderIntendedValue(this IInTouchConfiguration configuration)
		{
			return !configuration.StrictStatusOrder;
		}

		/// <summary>
		/// Example: for a Loading station with departure and end of work Hidden and begin of work
		/// Editable, the result is WorkStarted.
		/// </summary>
		public static StationStatus GetLastStatus(this IInTouchConfiguration configuration, StationType type)
		{
			if (configuration == null)
			{
				return StationStatus.Departed;
			}

			// When departure is set automatically, the search continues below it for the last step
			// the driver sets.
			if (configuration.UserRightDeparture != UserRights.Hidden && !configuration.SetDepartureAutomatically)
			{
				return StationStatus.Departed;
			}

			if (type == StationType.Loading || type == StationType.Unloading)
			{
				if (configuration.UserRightEndLoadingUnloading != UserRights.Hidden)
				{
					return StationStatus.WorkEnded;
				}

				if (configuration.UserRightBeginLoadingUnloading != UserRights.Hidden)
				{
					return StationStatus.WorkStarted;
				}
			}

			if (configuration.UserRightArrival != UserRights.Hidden)
			{
				return StationStatus.Arrived;
			}

			// No step is visible, not even arrival.
			return StationStatus.Unknown;
		}

		/// <summary>
		/// Advances from the given status to the next step, moving past every step whose right is
		/// Hidden; Departed and higher come back unchanged.
		/// </summary>
		public static StationStatus GetNextStatus(this IInTouchConfiguration configuration, StationStatus status, StationType type)
		{
			// Error, User and the later values compare above Departed (4), so they also come back
			// unchanged.
			if (status >= StationStatus.Departed)
			{
				return status;
			}

			// Example: from Arrived at a ViaPoint, WorkStarted and WorkEnded are Hidden, so two
			// recursive calls end at Departed.
			status = status + 1;

			// A Hidden step is skipped; the recursion stops at Departed at the latest.
			if (GetUserRight(configuration, status, type) != UserRights.Hidden)
			{
				return status;
			}
			else
			{
				return GetNextStatus(configuration, status, type);
			}
		}

		/// <summary>
		/// Without a station type, rights are read as for a Loading station, so the work steps keep
		/// their configured rights.
		/// </summary>
		public static UserRights GetUserRight(this IInTouchConfiguration configuration, StationStatus status) => configuration.GetUserRight(status, StationType.Loading);

		/// <summary>
		/// The M4A app's forms without a station type: Loading, as for GetUserRight.
		/// </summary>
		public static StationStatus GetLastStatus(this IInTouchConfiguration configuration) => configuration.GetLastStatus(StationType.Loading);

		/// <summary>
		/// Uses the same Loading default for the next status.
		/// </summary>
		public static StationStatus GetNextStatus(this IInTouchConfiguration configuration, StationStatus status) => configuration.GetNextStatus(status, StationType.Loading);

		public static UserRights GetUserRight(this IInTouchConfiguration configuration, StationStatus status, StationType type)
		{
			if (configuration == null)
			{
				return UserRights.Editable;
			}

			switch (status)
			{
				case StationStatus.Arrived:
					return configuration.UserRightArrival;
				case StationStatus.WorkStarted:
					// Types other than Loading and Unloading have no work steps, so they report
					// Hidden here and for WorkEnded.
					if (type == StationType.Loading || type == StationType.Unloading)
					{
						return configuration.UserRightBeginLoadingUnloading;
					}
					else
					{
						return UserRights.Hidden;
					}

				case StationStatus.WorkEnded:
					if (type == StationType.Loading || type == StationType.Unloading)
					{
						return configuration.UserRightEndLoadingUnloading;
					}
					else
					{
						return UserRights.Hidden;
					}

				case StationStatus.Departed:
					return configuration.UserRightDeparture;
				// Unknown and every status past Departed land here and are Editable.
				default:
					return UserRights.Editable;
			}
		}

		/// <summary>
		/// Loading and Unloading stations can always change status; other types can only when the
		/// configuration exists and IndividualStationsRequestTimes is set.
		/// </summary>
		public static bool CanChangeStatus(this IInTouchConfiguration configuration, StationType type)
		{
			if (type == StationType.Loading || type == StationType.Unloading)
			{
				return true;
			}
			else
			{
				return configuration != null && configuration.IndividualStationsRequestTimes;
			}
		}

		public static bool IsSsccConfigurationActive(this IInTouchConfiguration configuration, StationType type)
		{
			// Because && binds tighter than ||, SsccConfigurationActive must be on together with
			// the switch that matches the station type; all other types give false.
			return configuration != null && configuration.SsccConfigurationActive && (configuration.SsccConfigurationLoadingActive && type == StationType.Loading || configuration.SsccConfigurationUnloadingActive && type == StationType.Unloading);
		}
	}
}
