/*
 * Keyed store of typed objects. Add, Get, Contains and Remove work by string key, and Clear
 * empties the store.
 */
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
