/*
 * Describes a file moving between server and vehicle: a Guid identity, links to company, vehicle,
 * message and parent or revision, a transmission state, and the content. Members marked XmlIgnore,
 * among them FileName and BinaryContent, are left out of XML serialization, so they travel apart
 * from the XML form. IsDisplayable is worked out from the transmission state and the file name.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Xml.Serialization;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Class to transmit File information.
  /// </summary>
  public class File : IFile, ICreationTimestamp
  {
    public Guid Guid { get; set; }

    public int? Length { get; set; }

    [XmlIgnore]
    public IVehicle Vehicle { get; set; }

    /// <summary>
    /// Transmission status of the file.
    /// </summary>
    public virtual TransmissionStatus Transmitted { get; set; }

    public int Id { get; set; }
    [XmlIgnore]
    public int CompanyId { get; set; }
    [XmlIgnore]
    public int? VehicleId { get; set; }
    public virtual FileType Type { get; set; }
    public long? ToNr { get; set; }
    public long? TaNr { get; set; }
    public long? StationId { get; set; }
    [XmlIgnore]
    public virtual string FileName { get; set; }
    [XmlIgnore]
    public virtual byte[] BinaryContent { get; set; }
    public string Checksum { get; set; }
    [XmlIgnore]
    public DateTime? CreationTimestamp { get; set; }
    public DateTime LastChangeTimestamp { get; set; }
    [XmlIgnore]
    public ICompany Company { get; set; }
    public Guid? MessageGuid { get; set; }
    [XmlIgnore]
    public int? ParentId { get; set; }
    [XmlIgnore]
    public virtual IFile Parent { get; set; }
    [XmlIgnore]
    public virtual IFile Revision { get; set; }
    public string ExternalUrl { get; set; }
    public long? DocumentCategoryId { get; set; }

    /// <summary>
    /// Whether this file can be displayed to the user or contextual data must be queried.
    /// </summary>
    [XmlIgnore]
    public bool IsDisplayable
    {
      get
      {
        return
            Transmitted == TransmissionStatus.ToDownload ||
            Transmitted != TransmissionStatus.MarkedDelete &&
            Transmitted != TransmissionStatus.Delete &&
            !string.IsNullOrWhiteSpace(FileName);
      }
    }

    /// <summary>
    /// The ProcessedByVersion of the file
    /// </summary>
    [XmlIgnore]
    public string ProcessedByVersion { get; set; }

    public override string ToString()
    {
      // Lists identity, name and transfer fields only; BinaryContent, the ids and the timestamps
      // are not included.
      return string.Format("File Guid {0} FileName {1} Length {2} Type {3} Transmitted {4} Checksum {5} StationId {6} ExternalUrl {7}", Guid, FileName, Length, Type, Transmitted, Checksum, StationId, ExternalUrl);
    }
  }
}
