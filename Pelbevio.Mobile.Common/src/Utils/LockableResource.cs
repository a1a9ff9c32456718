using System.Collections.Concurrent;

namespace Pelbevio.Mobile.Common.Utils
{
    /// <summary>
    /// Named locks that are taken or refused at once, never waited for: an action already running
    /// under a name is not started a second time.
    /// </summary>
    public static class LockableResource
    {
        private static readonly ConcurrentDictionary<string, object> locks = new ConcurrentDictionary<string, object>();

        /// <returns>false when the name is already locked.</returns>
        public static bool Lock(string name) => locks.TryAdd(name, null);

        public static void Release(string name) => locks.TryRemove(name, out _);

        public static bool IsLocked(string name) => locks.ContainsKey(name);

        public static void ReleaseAll() => locks.Clear();
    }
}
