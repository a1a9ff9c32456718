/*
 * Pairs a display name with a URI string; the data model converter instantiates it for
 * IInTouchLink.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    internal sealed class InTouchLink : IInTouchLink
    {
        public string Designation { get; set; }
        public string Uri { get; set; }
    }
}
