/*
 * Keeps a thread-safe dictionary of elements that is loaded from a JSON array file when
 * constructed and rewritten in full on each save. Elements are keyed by the given selector, so a
 * later element with the same key replaces an earlier one, both on load and in AddAsync. Type
 * names are written wherever an element's runtime type differs from TElement, so subclasses come
 * back as themselves. A load failure is only logged, which leaves the collection empty or holding
 * only the elements read before the failure.
 */
using Newtonsoft.Json;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts.Logger;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelbevio.InTouch.DataStorage
{
    /// <summary>
    /// Dictionary of statuses of several derived types, kept in "{name}.json" in the personal folder
    /// with each element's type, so every status reads back as the class it was stored as.
    /// </summary>
    public class JsonCollection<TElement, TKey> : ConcurrentDictionary<TKey, TElement>, IJsonCollection<TElement, TKey>
        where TElement : class
        where TKey : class
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(JsonCollection<TElement, TKey>));

        private static readonly JsonSerializerSettings fileSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private readonly string path;

        private readonly Func<TElement, TKey> keySelector;

        /// <summary>
        /// Lets only one save run at a time, so two writes to the same file cannot interleave; each
        /// save writes a snapshot of the values taken at that moment.
        /// </summary>
        private readonly SemaphoreSlim saveLock = new SemaphoreSlim(1, 1);

        public JsonCollection(string name, string personalFolder, Func<TElement, TKey> keySelector)
        {
            this.path = Path.Combine(personalFolder, name + ".json");
            this.keySelector = keySelector;
            try
            {
                if (File.Exists(this.path))
                {
                    foreach (var element in JsonConvert.DeserializeObject<TElement[]>(File.ReadAllText(this.path), fileSettings) ?? Array.Empty<TElement>())
                    {
                        this[keySelector(element)] = element;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Load " + this.path, e);
            }
        }

        public Task AddAsync<T>(T element) where T : TElement
        {
            // The element is stored before the save, so it stays in memory even if writing fails;
            // that failure is only logged by SaveAsync.
            this[this.keySelector(element)] = element;
            return this.SaveAsync();
        }

        public async Task SaveAsync()
        {
            await this.saveLock.WaitAsync();
            try
            {
                var json = JsonConvert.SerializeObject(this.Values.ToArray(), fileSettings);
                await File.WriteAllTextAsync(this.path, json);
            }
            catch (Exception e)
            {
                log.Error("Save " + this.path, e);
            }
            finally
            {
                this.saveLock.Release();
            }
        }

        /// <summary>
        /// The status as the server reads it: its own class's members, without type information.
        /// </summary>
        public string GetJson<T>(T status) where T : TElement
        {
            // No type-name settings are passed here, so unlike the file no type information is
            // written.
            return JsonConvert.SerializeObject(status);
        }
    }
}
