using System.Collections.Concurrent;

namespace Pelbevio.Mobile.Common.Utils
{
    /// <summary>
    /// Pending-refresh flags by name: raised when data changes, consumed by whoever refreshes.
    /// </summary>
    public static class RefreshTrigger
    {
        private static readonly ConcurrentDictionary<string, bool> raised = new ConcurrentDictionary<string, bool>();

        public static void Raise(string name) => raised[name] = true;

        public static bool WasRaised(string name) => raised.ContainsKey(name);

        public static void Consume(string name) => raised.TryRemove(name, out _);
    }
}
