using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
  /// <summary>
  /// Object to serialize and de-serialize company information to and from xml.
  /// </summary>
  internal sealed class Company : ICompany
  {
    /// <summary>
    /// Backing list for Files. It stays null until first read or first write.
    /// </summary>
    private IList<IFile> files;

    /// <summary>
    /// The unique companyId.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Name representing the company.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Password of the Comserver
    /// </summary>
    public string ComServerPassword { get; set; }

    /// <summary>
    /// Login Pin of the company.
    /// </summary>
    public string CompanyPin { get; set; }

    /// <summary>
    /// CompanyId of the main connection.
    /// </summary>
    public int CompanyId { get; set; }

    /// <summary>
    /// The Alternative Url of the main connection.
    /// </summary>
    public string AlternativeUrl { get { return null; } }

    /// <summary>
    /// The Alternative REST Url of the main connection.
    /// </summary>
    public string AlternativeRestUrl { get { return null; } }

    /// <summary>
    /// The version of the COM-Server
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Alternative URLs for the rest api.
    /// </summary>
    public string AlternativeClientUrl { get; set; }

    /// <summary>
    /// Alternative URLs for the rest client api.
    /// </summary>
    public string AlternativeRestClientUrl { get; set; }


    public DateTime? LastCommTimestamp { get; set; }

    public DateTime? LastRequestTimestamp { get; set; }

    public DateTime? LastStatusTimestamp { get; set; }

    public DateTime? NextReadTime { get; set; }

    public IEnumerable<IDriver> Drivers { get; set; }

    public IEnumerable<IVehicle> Vehicles { get; set; }

    public IDriver Driver { get; set; }

    public IVehicle Vehicle { get; set; }

    public IEnumerable<IFile> Files
    {
      get
      {
        // Reading Files creates the list, so it never returns null.
        return files ?? (files = new List<IFile>());
      }
      set
      {
        // Copies the input into a new list; a null value throws.
        files = value.ToList();
      }
    }

    public string ReportSource
    {
      get
      {
        // Reading this property always throws.
        throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Has no setter and is never assigned here, so it is always null.
    /// </summary>
    public string TimeZone { get; }

    public string ConnectionString { get; set; }

    public DateTime? PreviousGetTime { get; set; }

    public DateTime? NextGetTime { get; set; }

    public DateTime? NewLastRequestTimestamp { get; set; }

    public DateTime? PeriodStart { get; set; }

    public int? PeriodCount { get; set; }

    public int? MaxXmlsSize { get { return null; } }

    public bool? Disabled { get; set; }

    public DateTime? DisabledAt { get; set; }

    public bool? ShowSeparateActiveCarrier { get; set; }

    /// <summary>
    /// Skips a file whose Guid is already present, so Guids stay unique. This only holds as long as
    /// UpdateFiles is not given duplicates.
    /// </summary>
    internal void AddFile(IFile file)
    {
      if (files == null)
      {
        files = new List<IFile>();
      }

      if (!Files.Any(f => f.Guid.Equals(file.Guid)))
      {
        files.Add(file);
      }
    }

    internal void RemoveFile(IFile file)
    {
      // Matches by reference or Equals, not by Guid, and does nothing if the list was never
      // created.
      files?.Remove(file);
    }

    /// <summary>
    /// Stores the caller's list itself, so later changes made by the caller show up here.
    /// </summary>
    internal void UpdateFiles(IList<IFile> fileList)
    {
      files = fileList;
    }
  }

  /// <summary>
  /// These casts throw InvalidCastException for any ICompany that is not this internal Company
  /// class.
  /// </summary>
  public static class CompanyEx
  {
    public static void AddFile(this ICompany company, IFile file)
    {
      ((Company)company).AddFile(file);
    }

    public static void RemoveFile(this ICompany company, IFile file)
    {
      ((Company)company).RemoveFile(file);
    }
    public static void UpdateFiles(this ICompany company, IList<IFile> fileList)
    {
      ((Company)company).UpdateFiles(fileList);
    }
  }
}
