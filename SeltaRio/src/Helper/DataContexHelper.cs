/*
 * Static wrappers over the data context in AppRunner.Settings. They do nothing, or return null,
 * while Settings is unset, so callers need no null check of their own.
 */
using System.Collections.Generic;

namespace SeltaRio.Helper
{
    public class DataContexHelper
    {
        public static void AddOrUpdateToDataContext<T>(string key, T value)
        {
            if (AppRunner.Settings != null)
            {
                AppRunner.Settings.AddOrUpdateToDataContext(key, value);
            }
        }

        public static List<T> GetFromDataContextList<T>(string key)
        {
            if (AppRunner.Settings != null && !string.IsNullOrEmpty(key))
            {
                return AppRunner.Settings.GetFromDataContext<List<T>>(key);
            }
            return null;
        }
    }
}
