/*
 * List helpers for batching identifiers and combining stats results. The merge methods keep the
 * first Stats object seen for each key and append later entries' StatsResult onto it, so the input
 * objects are modified and the output holds those same instances.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Newtonsoft.Json.Linq;

public static class ListExtensions
{
    public static List<List<T>> SplitInChunks<T>(this List<T> list, int size = 5)
    {
        var chunkList = new List<List<T>>();

        // With 12 items and size 5, the start indexes are 0, 5 and 10, giving chunks of 5, 5 and
        // 2; an empty list gives no chunks.
        for (var i = 0; i < list.Count; i += size)
        {
            chunkList.Add(list.GetRange(i, Math.Min(size, list.Count - i)));
        }

        return chunkList;
    }

    public static List<string> ExtractUuid(this List<JObject> listOfUuid)
    {
        // Value returns null for a missing uuid property, so entries without one, or with an empty
        // one, are skipped.
        return listOfUuid.Where(d => !string.IsNullOrEmpty(d.Value<string>("uuid")))
            .Select(id => id.Value<string>("uuid")).ToList();
    }

    public static List<Stats> MergeStatsByUUid(this List<Stats> listStats)
    {
        var dictionary = new Dictionary<string, Stats>();
        foreach (var stat in listStats)
        {
            // For entries A(x), B(y), A(z) the result is A(x, z) and B(y). If the first A's
            // StatsResult is null, later items for A are not kept. A null OriginUuid makes the
            // dictionary throw ArgumentNullException.
            if (dictionary.ContainsKey(stat.OriginUuid))
            {
                dictionary[stat.OriginUuid]
                    .StatsResult
                    ?.AddRange(stat.StatsResult);
            }
            else
            {
                dictionary.Add(stat.OriginUuid, stat);
            }
        }

        return dictionary.Select(x => x.Value).ToList();
    }

    public static List<Stats> MergeStatsByName(this List<Stats> listStats)
    {
        var dictionary = new Dictionary<string, Stats>();
        foreach (var stat in listStats)
        {
            if (dictionary.ContainsKey(stat.OriginName))
            {
                dictionary[stat.OriginName]
                    .StatsResult
                    ?.AddRange(stat.StatsResult);
            }
            else
            {
                dictionary.Add(stat.OriginName, stat);
            }
        }

        return dictionary.Select(x => x.Value).ToList();
    }

    public static List<Stats> MergeStats(this List<Stats> listStats)
    {
        var dictionary = new Dictionary<string, Stats>();
        const string defaultKey = "NotKey";

        // Merging happens only when no entry has a name or UUID; if even one does, the whole call
        // returns an empty list.
        if (!listStats.All(s => string.IsNullOrEmpty(s.OriginName) && string.IsNullOrEmpty(s.OriginUuid)))
        {
            return new List<Stats>();
        }

        foreach (var stat in listStats)
        {
            if (dictionary.ContainsKey(defaultKey))
            {
                dictionary[defaultKey]
                    .StatsResult
                    ?.AddRange(stat.StatsResult);
            }
            else
            {
                dictionary.Add(defaultKey, stat);
            }
        }

        return dictionary.Select(x => x.Value).ToList();
    }

    public static List<Stats> ConvertStats(this List<InnerStats> listStats)
    {
        var result = new List<Stats>();
        listStats.ForEach(item => { result.Add(new Stats(item)); });
        return result;
    }
}
