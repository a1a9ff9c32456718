/*
 * Holds company data for the ICompany contract, with a lazily created file list that internal
 * methods can add to, remove from or replace. The CompanyEx methods cast the ICompany to Company,
 * so they throw InvalidCastException for any other implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
	public class Company : ICompany
	{
		private IList<IFile> files;

		public int Id { get; set; }
		public string Name { get; set; }
		public string ComServerPassword { get; set; }
		public string CompanyPin { get; set; }
		public int CompanyId { get; set; }
		/// <summary>
		/// AlternativeUrl, ReportSource and MaxXmlsSize always return null here.
		/// </summary>
		public string AlternativeUrl { get { return null; } }
		public string Version { get; set; }
		public string AlternativeClientUrl { get; set; }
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
			// The getter creates an empty list on first access; the setter stores a copy made by
			// ToList, so a null value throws ArgumentNullException.
			get { return files ?? (files = new List<IFile>()); }
			set { files = value.ToList(); }
		}
		public string ReportSource { get { return null; } }
		/// <summary>
		/// Get-only and never assigned in this class, so it stays null.
		/// </summary>
		public string TimeZone { get; }
		public string ConnectionString { get; set; }
		public DateTime? PreviousGetTime { get; set; }
		public DateTime? NextGetTime { get; set; }
		public DateTime? NewLastRequestTimestamp { get; set; }
		public DateTime? PeriodStart { get; set; }
		public int? PeriodCount { get; set; }
		public int? MaxXmlsSize { get => null; }

		internal void AddFile(IFile file)
		{
			if (files == null) files = new List<IFile>();
			// A file whose Guid is already present is skipped, so adding the same file twice keeps
			// one entry.
			if (!Files.Any(f => f.Guid.Equals(file.Guid)))
				files.Add(file);
		}

		/// <summary>
		/// Does nothing while the list has never been created.
		/// </summary>
		internal void RemoveFile(IFile file) => files?.Remove(file);

		/// <summary>
		/// Keeps the caller's list itself rather than a copy, so later changes to that list show
		/// through Files.
		/// </summary>
		internal void UpdateFiles(IList<IFile> fileList) => files = fileList;

		// Members of the current service contracts that the M4A server does not send.
		public string AlternativeRestClientUrl { get; set; }
	}

	public static class CompanyEx
	{
		public static void AddFile(this ICompany company, IFile file) => ((Company)company).AddFile(file);

		public static void RemoveFile(this ICompany company, IFile file) => ((Company)company).RemoveFile(file);

		public static void UpdateFiles(this ICompany company, IList<IFile> fileList) => ((Company)company).UpdateFiles(fileList);
	}
}
