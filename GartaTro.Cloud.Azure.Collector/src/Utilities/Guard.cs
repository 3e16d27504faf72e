using System;

namespace GartaTro.Cloud.Azure.Collector.Utilities
{
    public static class Guard
    {
        public static void ArgumentIsNotNull<T>(T value, string paramName) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// An empty or whitespace string fails in the same way as null.
        /// </summary>
        public static void ArgumentIsNotNullOrEmpty(string value, string paramName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("String must not be null or empty.", paramName);
            }
        }
    }
}
