/*
 * A login step that takes a company login and a PIN, both int, with CompanyLoginCommand to submit
 * them.
 */
using Pelbevio.InTouch.XForms.Utils.Interfaces;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ICompanyLoginViewModel : ILoginViewModel
    {
        int CompanyLogin { get; set; }
        int CompanyPin { get; set; }
        ICustomCommand CompanyLoginCommand { get; }
    }
}
