/*
 * Static argument checks that throw at once on bad input. Each check first rejects a null
 * parameter name, so a missing name is reported as paramName rather than as the checked value.
 */
using System;

namespace GartaTro.Collector.Rubrik.Utilities
{
    public static class Guard
    {
        public static void ArgumentIsNotNull<T>(T value, string paramName)
            where T : class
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

            // Null and empty both raise ArgumentException here, whereas ArgumentIsNotNull raises
            // ArgumentNullException.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("String must not be null or empty.", paramName);
            }
        }
    }
}
