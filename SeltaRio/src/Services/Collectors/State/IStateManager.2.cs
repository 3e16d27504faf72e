/*
 * Generic keyed store with add, typed get, typed contains, remove by key and clear.
 */
using System.Collections.Concurrent;

namespace SeltaRio.Services.Collectors.State
{
    public interface IStateManager
    {
        void Add<T>(string key, T obj);
        T Get<T>(string key);
        bool Contains<T>(string key);
        bool Remove(string key);
        void Clear();
    }
}
