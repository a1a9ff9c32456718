using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.Mobile.Contracts;

namespace Pelbevio.InTouch.XForms.Droid.Dependencies
{
    /// <summary>
    /// A push message from the data payload of a Firebase message.
    /// </summary>
    internal sealed class PushMessage : IPushMessage
    {
        public PushMessageType Type { get; private set; }

        public int ModificationCounter { get; private set; }

        public string SessionId { get; private set; }

        public long SentTime { get; private set; }

        /// <summary>
        /// The payload's keys are the member names (in any case); a missing or unreadable value keeps its default.
        /// </summary>
        public static PushMessage FromDictionary(IDictionary<string, string> data)
        {
            string Get(string key) => data?.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
            Enum.TryParse(Get(nameof(Type)), true, out PushMessageType type);
            int.TryParse(Get(nameof(ModificationCounter)), out var modificationCounter);
            long.TryParse(Get(nameof(SentTime)), out var sentTime);
            return new PushMessage { Type = type, ModificationCounter = modificationCounter, SessionId = Get(nameof(SessionId)), SentTime = sentTime };
        }
    }
}
