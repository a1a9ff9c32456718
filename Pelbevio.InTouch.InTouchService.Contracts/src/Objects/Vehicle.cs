using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Default partial implementation of <see cref="IVehicle" />.
  /// </summary>
  public class Vehicle : IVehicle
  {
    private IEnumerable<ITour> tours;
    private IEnumerable<IMessage> messages;

    /// <inheritdoc />
    public int Id { get; set; }

    /// <inheritdoc />
    public int CompanyId { get; set; }

    /// <inheritdoc />
    public string LicenseNumber { get; set; }

    /// <inheritdoc />
    public int VehicleId
    {
      get
      {
        // A login that is not numeric, or is null, gives -1 rather than throwing.
        if (int.TryParse(Login, out var id))
        {
          return id;
        }

        return -1;
      }
    }

    /// <inheritdoc />
    public string VehicleLogin
    {
      get
      {
        return Login;
      }
    }

    /// <inheritdoc />
    public string Login { get; set; }

    /// <inheritdoc />
    public int Pin { get; set; }

    /// <inheritdoc />
    public bool? IsOwnVehicle { get; set; }

    /// <inheritdoc />
    public string ConfigurationXml { get; set; }

    /// <inheritdoc />
    public IInTouchConfiguration Configuration { get; set; }

    /// <inheritdoc />
    public Level LogLevel { get; set; }

    /// <inheritdoc />
    public IInTouchServerConfiguration ServerConfiguration { get; set; }

    /// <inheritdoc />
    public string Version { get; set; }

    /// <inheritdoc />
    public int VersionInt
    {
      get
      {
        // This always returns 0. The Version string is not parsed.
        return 0;
      }
    }

    /// <inheritdoc />
    public int? ModificationCounter { get; set; }

    /// <inheritdoc />
    public DateTime? CreationTimestamp { get; set; }

    /// <inheritdoc />
    public DateTime? LastChangeTimestamp { get; set; }

    /// <inheritdoc />
    public ICompany Company { get; set; }

    /// <inheritdoc />
    public IEnumerable<IStationStatus> StationStatuses { get; set; }

    /// <inheritdoc />
    public IEnumerable<ITour> Tours => tours ?? (tours = new List<ITour>(0));

    /// <inheritdoc />
    public IEnumerable<ITourStatus> TourStatuses { get; set; }

    /// <inheritdoc />
    public IEnumerable<IVehicleSession> VehicleSessions { get; set; }

    /// <inheritdoc />
    public DateTime? CheckTimestamp { get; set; }

    /// <inheritdoc />
    public DateTime? LastCommTimestamp { get; set; }

    /// <inheritdoc />
    public bool? Inactive { get; set; }

    /// <inheritdoc />
    public string ConfigurationVersion { get; set; }

    /// <inheritdoc />
    public IEnumerable<IGenericStatus> StatusToAcknowledge { get; set; }

    /// <inheritdoc />
    public IEnumerable<IGpsData> Gpsdatas { get; set; }

    /// <inheritdoc />
    public IEnumerable<IMessage> Messages => messages ?? (messages = new List<IMessage>());

    /// <inheritdoc />
    public IEnumerable<IMessage> VehicleMessages { get; set; }

    /// <inheritdoc />
    public void UpdateParent(IVehicleSession vehicleSession)
    {
      // Any earlier sessions are replaced by this single session.
      VehicleSessions = new[] { vehicleSession };

      // Sorting messages
      messages = Messages.OrderBy(x => x.Timestamp).ToArray();

      // Filter tours - check if tours has canShow status
      tours = Tours.Where(CanShow).ToArray();

      // Tours are filtered before linking, so finished, declined and archived tours are never
      // given parents and disappear from Tours. Null messages or tours fields are treated as
      // empty by the getters used above.
      foreach (var tour in Tours)
      {
        ((Tour) tour).UpdateParent(this);
      }

      // Each message must be the concrete Message type, or the cast throws.
      foreach (var message in Messages)
      {
        ((Message)message).UpdateParent(this);
      }
    }

    /// <summary>
    /// Add message to vehicle
    /// </summary>
    /// <param name="msg">Message to add</param>
    /// <returns>The message</returns>
    public IMessage AddMessage(IMessage msg)
    {
      // Deduplication is by Guid. A message whose Guid is already present is not added, and the
      // existing instance is returned instead. Two null messages or Guids also compare equal.
      if (Messages.Any(m => m?.Guid == msg?.Guid))
      {
        return messages.FirstOrDefault(m => m?.Guid == msg?.Guid);
      }

      // The result is a lazy sequence that re-sorts every time it is enumerated. Messages added
      // later are linked to the vehicle only if UpdateParent runs again. A null msg would throw
      // when the sequence is sorted.
      messages = messages.Concat(new[] { msg }).OrderBy(m => m.Timestamp);
      return msg;
    }

    /// <summary>
    /// Any status other than these three, including ones added later, counts as showable.
    /// </summary>
    private static bool CanShow(ITour tour)
    {
      return tour.Status != TourStatus.Finished && tour.Status != TourStatus.Declined &&
             tour.Status != TourStatus.Archived;
    }
  }

  /// <summary>
  /// Provides extension methods to access missing methods while stuff is hidden behind interfaces.
  /// </summary>
  public static class VehicleEx
  {
    /// <summary>
    /// Add message to vehicle
    /// </summary>
    /// <param name="vehicle">Vehicle where to add</param>
    /// <param name="msg">Message to add</param>
    /// <returns>The message</returns>
    public static IMessage AddMessage(this IVehicle vehicle, IMessage msg)
    {
      // The cast throws for any IVehicle that is not the concrete Vehicle type.
      return ((Vehicle) vehicle).AddMessage(msg);
    }
  }
}
