/*
 * Argument checks that throw ArgumentNullException when paramName itself is null, before the value
 * is examined. ArgumentIsNotNullOrEmpty throws ArgumentException, not ArgumentNullException, for a
 * null string as well as an empty one.
 */
using System;

namespace GartaTro.Collector.Nutanix.Utilities
{
    public static class Guard
    {

        public static void ArgumentIsNotNull<T>(T value, string paramName) where T : class
        {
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
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentException("String must not be null or empty.", paramName);
            }
        }

    }
}
