/*
 * Contact details where each settable string is written with NullValueHandling.Ignore. A null
 * value is left out of the JSON, while an empty string is still written. For example, with City
 * null and Email set to "", City is omitted and Email appears as "".
 */
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
	public interface IContact
	{
		/// <summary>
		/// Id is get-only and, unlike every other member, carries no [JsonProperty].
		/// </summary>
		string Id { get; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string CompanyName { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string Name { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string Position { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string Street { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string Country { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string City { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string ZipCode { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string PhoneNumber { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string MobilePhoneNumber { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string Email { get; set; }

		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		string AttachedFileName { get; set; }
	}
}
