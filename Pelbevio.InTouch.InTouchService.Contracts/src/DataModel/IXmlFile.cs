/*
 * Describes a stored XML file of a company by id, with separate file and data timestamps and a
 * read-only version string.
 */
using System;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.DataModel
{
    [JsonObject(MemberSerialization.OptIn)]
    public interface IXmlFile : ICreationTimestamp
    {
        long Id { get; }
        int CompanyId { get; }

        DateTime Timestamp { get; set; }
        DateTime DataTimestamp { get; set; }

        string Version { get; }
    }
}
