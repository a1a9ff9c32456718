/*
 * Describes a transferable file with its identifiers, transmission state and content. XML
 * serialization leaves out its navigation links, some ids, the binary content and the timestamps.
 * ToString builds a log line with a shortened path, which it caches until FileName changes.
 */
using System;
using System.Xml.Serialization;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
	public class File : IFile, ICreationTimestamp
	{
		private const string PelbevioIntouch = "Pelbevio.inTouch";

		private string shortPath;
		private string lastFileName;

		public Guid Guid { get; set; }
		public int? Length { get; set; }
		[XmlIgnore]
		public IVehicle Vehicle { get; set; }
		public TransmissionStatus Transmitted { get; set; }
		public int Id { get; set; }
		[XmlIgnore]
		public int CompanyId { get; set; }
		[XmlIgnore]
		public int? VehicleId { get; set; }
		public FileType Type { get; set; }
		public long? ToNr { get; set; }
		public long? TaNr { get; set; }
		public long? StationId { get; set; }
		public string FileName { get; set; }
		[XmlIgnore]
		public virtual byte[] BinaryContent { get; set; }
		public string Checksum { get; set; }
		[XmlIgnore]
		public DateTime? CreationTimestamp { get; set; }
		[XmlIgnore]
		public DateTime LastChangeTimestamp { get; set; }
		[XmlIgnore]
		public Pelbevio.InTouch.InTouchService.Contracts.DataModel.ICompany Company { get; set; }
		public Guid? MessageGuid { get; set; }

		public string ExternalUrl { get; set; }

		public override string ToString()
		{
			// The short path is recomputed only when FileName differs from the name last seen; the
			// finally block records that name even if shortening failed.
			if (lastFileName != FileName)
			{
				try
				{
					// Everything up to and including "Pelbevio.inTouch", matched ignoring case, is
					// cut off: C:\data\Pelbevio.InTouch\docs\a.pdf becomes \docs\a.pdf. Names
					// without it are used whole.
					int index = FileName.IndexOf(PelbevioIntouch, StringComparison.OrdinalIgnoreCase);
					if (index >= 0)
					{
						index += PelbevioIntouch.Length;
						shortPath = FileName.Substring(index);
					}
					else
					{
						shortPath = FileName;
					}
				}
				catch (Exception)
				{
					// A null FileName makes IndexOf throw, which lands here and leaves the short
					// path null.
					shortPath = FileName;
				}
				finally
				{
					lastFileName = FileName;
				}
			}

			return $"File Guid {Guid} FileName {shortPath} Length {Length} Type {Type} Transmitted {Transmitted} Checksum {Checksum} StationId {StationId} ExternalUrl {ExternalUrl}";
		}
		// Members of the current service contracts that the M4A server does not send.
		public long? DocumentCategoryId { get; set; }
		public bool IsDisplayable { get; set; }
		[XmlIgnore]
		public IFile Parent { get; set; }
		public int? ParentId { get; set; }
		public string ProcessedByVersion { get; set; }
		[XmlIgnore]
		public IFile Revision { get; set; }
	}
}
