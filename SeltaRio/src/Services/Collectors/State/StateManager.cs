/*
 * Keeps state objects under string keys in a concurrent dictionary, so several threads can add,
 * read and remove entries. Writers replace existing values, and readers name a type and get an
 * entry only if it is stored as that type.
 */
using System;
using System.Collections.Concurrent;

namespace SeltaRio.Services.Collectors.State
{
    public class StateManager : IStateManager
    {
        private readonly ConcurrentDictionary<string, object> _stateDictionary;

        public StateManager()
        {
            _stateDictionary = new ConcurrentDictionary<string, object>();
        }

        public void Add<T>(string key, T obj)
        {
            // Adding to an existing key overwrites its value, so the last Add for a key wins.
            _stateDictionary.AddOrUpdate(key, obj, (internalkey, oldValue) => { return oldValue = obj; });
        }

        public bool Contains<T>(string key)
        {
            // A stored null or a value of another type reports false, because the is-pattern fails
            // for both.
            if (_stateDictionary.TryGetValue(key, out object result))
            {
                if (result is T castedResult)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public T Get<T>(string key)
        {
            if (_stateDictionary.TryGetValue(key, out object result) && result is T castedResult)
            {
                return castedResult;
            }

            // Get throws instead of returning a default, so callers unsure whether an entry exists
            // should check Contains with the same type first.
            throw new InvalidOperationException($"Unexpected error when trying to retrieve an item from the state manager. Either item did not exist or was an unexpected type - key: {key} type: {typeof(T)}");
        }

        public bool Remove(string key)
        {
            return _stateDictionary.TryRemove(key, out var obj);
        }

        public void Clear()
        {
            _stateDictionary.Clear();
        }
    }
}
