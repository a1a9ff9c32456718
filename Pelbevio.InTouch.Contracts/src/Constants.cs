/*
 * Placeholder patterns with escaped brackets, so as regular expressions each one matches literal
 * text such as [CurrentDate].
 */
using Pelbevio.InTouch.Contracts.Business;

namespace Pelbevio.InTouch.Contracts
{
    public static class Constants
	{
        public const string PlaceholderCurrentDate = @"\[CurrentDate\]";

        public const string PlaceholderCurrentDateTime = @"\[CurrentDateTime\]";

        public const string PlaceholderDriverName = @"\[DriverName\]";
    }
}
