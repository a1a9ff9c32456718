using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.ObjectModel
{
	public static class PositionEx
	{
		/// <summary>
		/// Gets the identifier. It can be PositionNumber or PositionGuid
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns>PositionNumber (if exists) or PositionGuid</returns>
		public static string GetIdendifier(this IPosition position)
		{
			// A positive PosNumber wins over the Guid, so a position with number 7 yields "7".
			if (position.PosNumber > 0)
			{
				return position.PosNumber.ToString();
			}

			// Guid in "N" format has 32 hex digits without hyphens; with no Guid and a number of
			// zero or below, the number itself is returned, e.g. "0".
			if (position.ItemGuid != null)
			{
				return position.ItemGuid?.ToString("N");
			}

			return position.PosNumber.ToString();
		}
	}
}
