using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    /// <summary>
    ///     Keeps device lists by id for a while, so that the slow device queries are not repeated:
    ///     a value older than the given age (or any value, when no age is given) counts as missing.
    /// </summary>
    public class CacheDataManager
    {
        private readonly ConcurrentDictionary<string, Tuple<DateTime, object>> _items = new ConcurrentDictionary<string, Tuple<DateTime, object>>();

        public Task<T> GetCacheDataAsync<T>(string id, TimeSpan? maxAge = null)
        {
            Tuple<DateTime, object> item;
            if (_items.TryGetValue(id, out item) && (maxAge == null || DateTime.Now - item.Item1 <= maxAge) && item.Item2 is T)
                return Task.FromResult((T)item.Item2);
            return Task.FromResult(default(T));
        }

        public Task SetCacheDataAsync<T>(T data, string id)
        {
            _items[id] = Tuple.Create(DateTime.Now, (object)data);
            return Task.FromResult(0);
        }

        public Task DisposeAsync()
        {
            _items.Clear();
            return Task.FromResult(0);
        }
    }
}
