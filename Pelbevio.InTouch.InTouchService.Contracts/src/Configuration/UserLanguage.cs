/*
 * Defines the language choices as an enum whose members carry fixed integer values from 0 to 20.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Configuration
{
	public enum UserLanguage
	{
		/// <summary>
		/// Being zero, AutoSelect is what any default or unassigned UserLanguage value equals.
		/// </summary>
		AutoSelect = 0,
		German = 1,
		English = 2,
		Spanish = 3,
		Italian = 4,
		Polish = 5,
        French = 6,
        Slovenian = 7,
        Bulgarian = 8,
        Danish = 9,
        Icelandic = 10,
        Croatian = 11,
        Turkish = 12,
        Dutch = 13,
        Portuguese = 14,
        Romanian = 15,
        Russian = 16,
        Slovak = 17,
        Czech = 18,
        Ukrainian = 19,
        Hungarian = 20
	}
}
