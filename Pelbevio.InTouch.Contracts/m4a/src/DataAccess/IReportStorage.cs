using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// Provides functionality for storing report-related data.
    /// </summary>
    public interface IReportStorage
    {
        /// <summary>
        /// Name with that report was confiured.
        /// </summary>
        string ReportName { get; }

        /// <summary>
        /// Configured display name for the report.
        /// </summary>
        string ReportDisplayName { get; }

        /// <summary>
        /// Status and behaviour settings for the configured report.
        /// </summary>
        string SendMessageTemplate { get; }

        bool Mandatory { get; }

        bool WasSent { get; }

        string SentStatus { get; }

        /// <summary>
        /// Values are stored as strings under an id, each with its type.
        /// </summary>
        void RemoveValue(string key);

        void SaveValue(string id, string value, ReportValueType type);

        string LoadValue(string id);

        /// <summary>
        /// Removes all the storage
        /// </summary>
        void ClearStorage();

        string GetUrl();

        void Save();

        /// <summary>
        /// The image is written through the callback's stream. Returns the stored reference.
        /// </summary>
        Task<string> SaveImageAsync(string signId, Action<Stream> streamCallback);
        Task<bool> RemoveImageAsync(string signId);
        Task<bool> SaveBarcodeAsync(string id, string barcode);

        /// <summary>
        /// The two callbacks store auxiliary files and the main report file for the station. This
        /// keeps the storage independent of any particular file store.
        /// </summary>
        Task GenerateReportAsync(
            Func<IStation, string, FileType, Task<string>> addReportAuxFileAsync,
            Func<IStation, string, byte[], Task> addReportMainFileAsync,
            IStation station);
        
        string GetImageOutput(string id);
    }
}
