/*
 * Adds a test that treats a null sequence and a sequence with no elements the same way.
 */
using System.Linq;
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Common
{
  public static class ExtensionMethods
  {
    /// <summary>
    /// Ares the null or empty.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="enumerable">The enumerable.</param>
    /// <returns>
    ///   <c>true</c> if the specified enumerable is null or empty; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
    {
      // The null test runs first, so Any never sees null; Any stops at the first element.
      return enumerable == null || !enumerable.Any();
    }
  }
}
