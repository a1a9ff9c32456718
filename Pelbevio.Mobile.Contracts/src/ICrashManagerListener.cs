/*
 * Supplies a description and the crash log files for a time window as tuples of name, content and
 * MIME type.
 */
using System;
using System.Collections.Generic;

namespace Pelbevio.Mobile.Contracts
{
    public interface ICrashManagerListener
    {
        string Description { get; }

        /// <summary>
        /// maxSize defaults to 1024 * 1024 * 6 = 6,291,456 bytes.
        /// </summary>
        IEnumerable<(string Name, byte[] Data, string MimeType)> GetCrashLogFiles(DateTimeOffset from, DateTimeOffset to, int maxSize = 1024 * 1024 * 6);
    }
}
