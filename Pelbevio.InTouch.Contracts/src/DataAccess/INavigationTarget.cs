/*
 * The address and decimal coordinates of a target; HouseNumber is an int, and CountryEnglishName
 * is read-only, unlike the other members.
 */
namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface INavigationTarget
	{
		string Name { get; set; }

		string CountryIsoAlpha2 { get; set; }

        string CountryEnglishName { get; }

		string State { get; set; }

		string City { get; set; }

		string PostalCode { get; set; }

		string Street { get; set; }

		int HouseNumber { get; set; }

		decimal Latitude { get; set; }

		decimal Longitude { get; set; }
	}
}
