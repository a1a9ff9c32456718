/*
 * Holds HTTP header names; it defines only the Content-Type header.
 */
namespace Pelbevio.InTouch.InTouchService.Contracts.Rest
{
    public static class Headers
    {
        public const string ContentType = "Content-Type";
    }
}
