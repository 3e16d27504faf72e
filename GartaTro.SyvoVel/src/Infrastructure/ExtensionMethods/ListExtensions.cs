/*
 * Reports whether a list has at least one item, returning false for both null and empty lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.SyvoVel.Infrastructure.ExtensionMethods
{
    public static class ListExtensions
    {
        public static bool HasItems<T>(this IList<T> source)
        {
            return source?.Any() ?? default(bool);
        }
    }
}
