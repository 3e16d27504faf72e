/*
 * Splits a comma list into groups of the given size and rejoins each group with commas. For
 * example, "a,b,c,d,e,f,g" with size 5 gives "a,b,c,d,e" and "f,g"; items are not trimmed.
 */
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Utilities.Extensions;

public static class StringExtensions
{
    public static List<string> SplitCommaStringInChunks(this string @string, int size = 5)
    {
        var listOfIds = @string.Split(',').ToList();
        var result = new List<string>();
        listOfIds.SplitInChunks(size).ForEach(g => { result.Add(string.Join(",", g)); });
        return result;
    }
}
