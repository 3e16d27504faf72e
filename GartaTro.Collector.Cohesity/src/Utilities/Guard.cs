/*
 * Argument checks that throw the standard argument exceptions, naming the offending parameter.
 */
using System;

namespace GartaTro.Collector.Cohesity.Utilities
{
    public static class Guard
    {
        public static void ArgumentIsNotNull<T>(T value, string paramName)
            where T : class
        {
            // A missing paramName is reported first, so a bad call to the guard itself is never
            // mistaken for a bad argument.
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

            // Whitespace-only strings pass; only null and "" are rejected.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("String must not be null or empty.", paramName);
            }
        }
    }
}
