/*
 * Carries the company identification and company code of a company log-on. Both stay fixed after
 * the constructor sets them.
 */
using System;

namespace Pelbevio.InTouch.Contracts.Presentation
{
    public class CompanyLogOnEventArgs : EventArgs
    {
        public CompanyLogOnEventArgs(int companyIdentification, int companyCode)
        {
            this.CompanyIdentification = companyIdentification;
            this.CompanyCode = companyCode;
        }

        public int CompanyIdentification { get; private set; }

        public int CompanyCode { get; private set; }
    }
}
