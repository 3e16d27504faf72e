/*
 * Argument checks that throw the standard argument exceptions, naming the failing parameter.
 */
using System;

namespace GartaTro.Cloud.Aws.Collector.Utilities
{
    public static class Guard
    {
        /// <summary>
        /// The class constraint excludes value types, so callers with generic keys cast to object
        /// first.
        /// </summary>
        public static void ArgumentIsNotNull<T>(T value, string paramName) where T : class
        {
            // A null paramName is treated as misuse of Guard itself and is reported before the
            // value is examined.
            if (paramName == null)
            {
                throw new ArgumentNullException(nameof(paramName));
            }
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        public static void ArgumentIsNotNullOrEmpty(string value, string paramName)
        {
            if (paramName == null)
            {
                throw new ArgumentNullException(nameof(paramName));
            }

            // Null and empty both raise ArgumentException here, not ArgumentNullException.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("String must not be null or empty.", paramName);
            }
        }
    }
}
