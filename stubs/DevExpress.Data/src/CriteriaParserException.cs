// Stand-in for DevExpress.Data's CriteriaParserException: criteria that cannot be parsed.
using System;

namespace DevExpress.Data.Filtering
{
    public class CriteriaParserException : Exception
    {
        public CriteriaParserException(string message)
            : base(message)
        {
        }
    }
}
