/*
 * Argument guards that throw when a check fails and otherwise do nothing. For the null checks,
 * message becomes the ArgumentNullException's parameter name, not its message text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Collector.Common.Helper
{
    public static class Enforce
    {
        public static void NotNull(object obj, string message = "")
        {
            if (obj == null)
            {
                throw new ArgumentNullException(message);
            }
        }

        /// <summary>
        /// An empty sequence also throws ArgumentNullException. Any() starts enumerating, which a
        /// one-shot sequence may not allow twice.
        /// </summary>
        public static void NotNullOrEmpty<T>(IEnumerable<T> obj, string message = "")
        {
            if (obj == null || !obj.Any())
            {
                throw new ArgumentNullException(message);
            }
        }

        public static void NotNullOrWhitespace(string value, string message = "")
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// A blank path throws ArgumentException before existence is checked.
        /// </summary>
        public static void DirectoryExist(string path, string message = "")
        {
            NotNullOrWhitespace(path, message);

            if (!System.IO.Directory.Exists(path))
            {
                throw new System.IO.DirectoryNotFoundException(path);
            }
        }
    }
}
