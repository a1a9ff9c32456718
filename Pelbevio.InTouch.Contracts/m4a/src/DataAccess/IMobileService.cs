using System;
using Pelbevio.InTouch.InTouchService.Contracts;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
    /// <summary>
    /// The fleet server's WCF service as the M4A app calls it: blocking calls that carry the session id
    /// (the server's current REST interface is InTouchService.Contracts.IMobileService).
    /// </summary>
    public interface IMobileService
    {
        bool SendGpsDatas(byte[] csvListCompressed);

        bool SendDrivingPeriod(string session, DateTimeOffset timestamp, int status);

        bool SendStationStatusAdv(string session, int tour, int station, DateTimeOffset timestamp, int status, string detailXml, string wab1, string wab2, string serialized = null, string loadingUnitsExchange = null);

        bool SendTourStatus(string session, int tour, DateTimeOffset timestamp, string detailXml, int status, bool confirm, string customData);

        bool SendMessageStatus(string session, DateTimeOffset timestamp, int status, Guid guid, bool confirm);

        bool SendMessage(string session, string text, DateTimeOffset timestamp, Guid guid);

        bool SendPushNotificationToken(string sessionId, string token);

        int GetModificationCounter(string session);

        /// <summary>
        /// The vehicle session with its tours, compressed; empty when nothing changed since the counter.
        /// </summary>
        byte[] GetNewToursCompressed(string session, int modificationCounter);

        int GetLastDrivingPeriod(string sessionStr, out DateTimeOffset sinceTime);

        /// <summary>
        /// Registers a file; the answer is the address to upload its content to.
        /// </summary>
        string AddFile(string session, Guid guid, string checksum, string filename, FileType type, long? tonr, long? tanr, long? stnr, int length, Guid? messageGuid);

        bool UploadFileFinished(string session, Guid guid, string url);

        bool DeleteFile(string session, Guid guid);

        bool ConnectivityTest();
    }
}
