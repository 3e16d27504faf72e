/*
 * List helpers for gathering collector data: they split lists and comma strings into fixed-size
 * chunks, pull uuid values from JSON objects, and fold Stats entries together by origin uuid, by
 * origin name or, when no entry has an origin, into one entry. The merges change their input: the
 * first entry seen for a key is kept, and the StatsResult lists of later entries are appended to
 * it.
 */
using GartaTro.Collector.Nutanix.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Utilities.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Chunks keep order and only the last may be shorter: 12 items with size 5 give 5, 5 and
        /// 2, and an empty list gives no chunks. Size must be positive.
        /// </summary>
        public static List<List<T>> SplitInChunks<T>(this List<T> list, int size = 5)
        {
            var chunks = new List<List<T>>();

            for (var i = 0; i < list.Count; i += size)
            {
                chunks.Add(list.GetRange(i, Math.Min(size, list.Count - i)));
            }

            return chunks;
        }

        public static List<string> ExtractUuid(this List<JObject> listOfUuid)
        {
            // Objects whose "uuid" is missing, null or empty are skipped; duplicate values are
            // kept.
            return listOfUuid.Where(d => !string.IsNullOrEmpty(d.Value<string>("uuid"))).Select(id => id.Value<string>("uuid")).ToList();
        }

        /// <summary>
        /// OriginUuid must not be null, because Dictionary rejects null keys; entries A1, B, A2
        /// give A1, now holding both A results, and B.
        /// </summary>
        public static List<Stats> MergeStatsByUUid(this List<Stats> listStats)
        {
            var result = new Dictionary<string, Stats>();
            foreach (var element in listStats)
            {
                if (result.ContainsKey(element.OriginUuid))
                {
                    result[element.OriginUuid].StatsResult?.AddRange(element.StatsResult);
                }
                else
                {
                    result.Add(element.OriginUuid, element);
                }
            }
            return result.Select(x => x.Value).ToList();
        }

        public static List<Stats> MergeStatsByName(this List<Stats> listStats)
        {
            var result = new Dictionary<string, Stats>();
            foreach (var element in listStats)
            {
                if (result.ContainsKey(element.OriginName))
                {
                    result[element.OriginName].StatsResult?.AddRange(element.StatsResult);
                }
                else
                {
                    result.Add(element.OriginName, element);
                }
            }
            return result.Select(x => x.Value).ToList();
        }

        public static List<Stats> MergeStats(this List<Stats> listStats)
        {
            var result = new Dictionary<string, Stats>();
            // If any entry has an origin name or uuid, the result is empty; an empty input also
            // gives an empty list.
            if (!listStats.All(s => string.IsNullOrEmpty(s.OriginName) && string.IsNullOrEmpty(s.OriginUuid)))
            {
                return new List<Stats>();
            }

            foreach (var element in listStats)
            {
                if (result.ContainsKey("NotKey"))
                {
                    result["NotKey"].StatsResult?.AddRange(element.StatsResult);
                }
                else
                {
                    result.Add("NotKey", element);
                }
            }
            return result.Select(x => x.Value).ToList();
        }

        public static List<Stats> ConvertStats(this List<InnerStats> listStats)
        {
            List<Stats> result = new List<Stats>();
            listStats.ForEach(item => result.Add(new Stats(item)));
            return result;
        }
    }

    public static class StringExtensions
    {
        public static List<string> SplitCommaStringInChunks(this string @string, int size = 5)
        {
            List<string> result = new List<string>();
            // With size 5, "a,b,c,d,e,f,g" becomes "a,b,c,d,e" and "f,g"; an empty string yields
            // one empty entry.
            @string.Split(',').ToList().SplitInChunks(size).ForEach(g => result.Add(string.Join(",", g)));
            return result;
        }
    }
}
