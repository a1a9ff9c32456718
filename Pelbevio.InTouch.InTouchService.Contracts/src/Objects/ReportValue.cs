using System;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
	/// <summary>
	/// Represents value to report to server
	/// </summary>
	public class ReportValue : IReportValue
	{
		/// <summary>
		/// Key
		/// </summary>
		public string Key { get; set; }
		/// <summary>
		/// Value
		/// </summary>
		public string Value { get; set; }
		/// <summary>
		/// Type
		/// </summary>
		public ReportValueType Type { get; set; }
	}
}
