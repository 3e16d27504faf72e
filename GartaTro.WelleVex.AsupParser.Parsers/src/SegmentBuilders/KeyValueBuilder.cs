/*
 * Collects key-value pairs using a caller-supplied regex: group 1 is the key and group 2 the
 * value, both passed through Strip. Build returns a dictionary keyed by the key. BuildList keeps
 * every pair in match order, repeats included.
 */
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders
{
    public static class KeyValueBuilder 
    {
        public static Dictionary<string,string> Build(string input, string keyValuePattern) 
        {
            var options = new Dictionary<string, string>();
            foreach (Match match in Regex.Matches(input, keyValuePattern).Cast<Match>().Where(m => m.Groups[1].Value.Strip() != null))
            {
                var key = match.Groups[1].Value.Strip();
                var value = match.Groups[2].Value.Strip();
                // A key that appears again with the same value is skipped.
                if (!options.TryGetValue(key, out string priorValue) || priorValue != value)
                    options[key] = value;
            }
            
            return options;
        }

        public static List<KeyValuePair<string, string>> BuildList(string input, string keyValuePattern)
        {
            var matches = Regex.Matches(input, keyValuePattern);

            var keyValueList = new List<KeyValuePair<string, string>>();
            foreach (Match match in matches)
                keyValueList.Add(new KeyValuePair<string, string>(match.Groups[1].Value.Strip(), match.Groups[2].Value.Strip()));

            return keyValueList;
        }
    }
}
