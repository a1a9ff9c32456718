using System;

namespace Pelbevio.Mobile.Contracts.M4A
{
    /// <summary>
    /// Reads and writes the parameter bundles that travel between interactions, without the presenters
    /// knowing the platform's bundle type.
    /// </summary>
    public interface IM4ABundleProxy
    {
        object Create();

        /// <summary>
        /// A new bundle holding a copy of the given one.
        /// </summary>
        object Create(object bundle);

        void PutString(object bundle, string key, string value);

        void PutInt(object bundle, string key, int value);

        void PutLong(object bundle, string key, long value);

        void PutGuid(object bundle, string key, Guid? guid);

        string GetString(object bundle, string key);

        int GetInt(object bundle, string key);

        long GetLong(object bundle, string key);

        Guid? GetGuid(object bundle, string key);
    }
}
