/*
 * Holds one report value as a key, a string value and its value type.
 */
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    public class ReportValue : IReportValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public ReportValueType Type { get; set; }
    }
}
