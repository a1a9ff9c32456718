/*
 * Adapts Android Bundle to a contract interface that passes bundles as plain objects, so shared
 * code can build and read bundles without using Android types. Every method except the
 * parameterless Create casts its object argument to Bundle, so any other object throws
 * InvalidCastException. Guids have no Bundle slot of their own and travel as their string form
 * under the given key.
 */
using System;
using Android.OS;
using Pelbevio.Mobile.Contracts.M4A;

namespace Pelbevio.Mobile.Forms.M4A
{
    public class M4ABundleProxy : IM4ABundleProxy
    {
        public object Create()
        {
            return new Bundle();
        }

        public object Create(object bundle)
        {
            // Builds a new Bundle from the given one rather than returning the same instance, so
            // later puts on the result leave the source as it was.
            return new Bundle((Bundle)bundle);
        }

        public void PutByteArray(object bundle, string key, byte[] value)
        {
            ((Bundle)bundle).PutByteArray(key, value);
        }

        public void PutString(object bundle, string key, string value)
        {
            ((Bundle)bundle).PutString(key, value);
        }

        public void PutIntArray(object bundle, string key, int[] value)
        {
            ((Bundle)bundle).PutIntArray(key, value);
        }

        public void PutInt(object bundle, string key, int value)
        {
            ((Bundle)bundle).PutInt(key, value);
        }

        public void PutLong(object bundle, string key, long value)
        {
            ((Bundle)bundle).PutLong(key, value);
        }

        public int GetInt(object bundle, string key)
        {
            return ((Bundle)bundle).GetInt(key);
        }

        public long GetLong(object bundle, string key)
        {
            return ((Bundle)bundle).GetLong(key);
        }

        public int[] GetIntArray(object bundle, string key)
        {
            return ((Bundle)bundle).GetIntArray(key);
        }

        public byte[] GetByteArray(object bundle, string key)
        {
            return ((Bundle)bundle).GetByteArray(key);
        }

        public string GetString(object bundle, string key)
        {
            return ((Bundle)bundle).GetString(key);
        }

        public Guid? GetGuid(object bundle, string key)
        {
            Guid result;
            // A missing key or text that is not a Guid both give null. Example: after PutGuid(b,
            // "k", null), GetString returns null, TryParse fails, and the result is null.
            return Guid.TryParse(GetString(bundle, key), out result) ? (Guid?)result : null;
        }

        public void PutGuid(object bundle, string key, Guid? guid)
        {
            // A null guid is stored as a null string, which GetGuid reads back as null.
            PutString(bundle, key, guid != null ? guid.Value.ToString() : null);
        }
    }
}
