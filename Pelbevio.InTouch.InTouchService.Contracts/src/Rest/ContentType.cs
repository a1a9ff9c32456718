/*
 * Holds MIME type strings used as Content-Type values for binary and JSON bodies.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Rest
{
    public static class ContentType
    {
        public const string ApplicationOctetStream = "application/octet-stream";
        public const string ApplicationJson = "application/json";
    }
}
