/*
 * Lists log files asynchronously, and lists crash log files synchronously for a range between two
 * DateTimeOffset values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Pelbevio.Mobile.Contracts
{
    public interface ILogProvider
    {
        Task<IEnumerable<FileInfo>> GetLogListAsync();

        IEnumerable<FileInfo> GetCrashLogList(DateTimeOffset fromDate, DateTimeOffset toDate);
    }
}
