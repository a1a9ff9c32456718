using Newtonsoft.Json;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// A contact entry, with information about a specific address.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public sealed class Contact : IContact
  {
    /// <summary>
    /// Every instance gets a fresh random Id that cannot be set afterwards.
    /// </summary>
    public Contact()
    {
      Id = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// The ID of the contact entry.
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// The name of the contact entry, when address is a company.
    /// </summary>
    public string CompanyName { get; set; }

    /// <summary>
    /// Firstname and lastname of the contact.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The position of the contact in the company.
    /// </summary>
    public string Position { get; set; }

    /// <summary>
    /// The address.
    /// </summary>
    public string Street { get; set; }

    /// <summary>
    /// The country of the address.
    /// </summary>
    public string Country { get; set; }

    /// <summary>
    /// The city of the address.
    /// </summary>
    public string City { get; set; }

    /// <summary>
    /// The zipcode of the address.
    /// </summary>
    public string ZipCode { get; set; }

    /// <summary>
    /// The phone number.
    /// </summary>
    public string PhoneNumber { get; set; }

    /// <summary>
    /// The mobile phone number.
    /// </summary>
    public string MobilePhoneNumber { get; set; }

    /// <summary>
    /// The e-mail address of the contact. for communication.
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// The attached file name with its local-path.
    /// </summary>
    /// <remarks>Only possible when transmitting file to driver.</remarks>
    public string AttachedFileName { get; set; }
  }
}
