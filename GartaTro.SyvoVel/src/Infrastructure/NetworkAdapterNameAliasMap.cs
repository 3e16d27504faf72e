/*
 * Maps an exact network adapter name to its known alternative names. Unknown names give an empty
 * array and known ones a new array copied from the list; a null name makes the dictionary lookup
 * throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.SyvoVel.Infrastructure
{
    public static class NetworkAdapterNameAliasMap
    {
        private static readonly Dictionary<string, List<string>> Map = new Dictionary<string, List<string>>
        {
            {"Intel(R) Wi-Fi 6E AX211 160MHz", new List<string>{"Intel[R] Wi-Fi 6 AX201 160MHz" } },
        };

        public static string[] GetAliasArray(string name)
        {
            return Map.TryGetValue(name, out var aliasList) ? aliasList.ToArray() : Array.Empty<string>();
        }
    }
}
