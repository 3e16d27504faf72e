/*
 * Collects key/value pairs from text using a caller-supplied regex in which group 1 is the key and
 * group 2 the value; both are passed through Strip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;

namespace GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders
{
    public static class KeyValueBuilder
    {
        public static Dictionary<string, string> Build(string input, string keyValuePattern)
        {
            var matches = Regex.Matches(input, keyValuePattern);
            var properties = new Dictionary<string, string>();

            foreach (Match m in matches.Cast<Match>().Where(m => m.Groups[1].Value.Strip() != null))
            {
                var key = m.Groups[1].Value.Strip();
                var value = m.Groups[2].Value.Strip();

                // If a key repeats with a different value, the later value wins. If it repeats with
                // the same value, the entry is skipped.
                if (!properties.TryGetValue(key, out string prevValue) || prevValue != value)
                {
                    properties[key] = value;
                }
            }

            return properties;
        }
        
        /// <summary>
        /// Unlike Build, keeps every match as a pair in input order, duplicates included, and
        /// applies no filter to the key.
        /// </summary>
        public static List<KeyValuePair<string, string>> BuildList(string input, string keyValuePattern)
        {
            var matches = Regex.Matches(input, keyValuePattern);
            var properties = new List<KeyValuePair<string, string>>();

            foreach (Match m in matches)
            {
                properties.Add(new KeyValuePair<string, string>(m.Groups[1].Value.Strip(), m.Groups[2].Value.Strip()));
            }

            return properties;
        }
    }
}
