/*
 * Flattens one origin's InnerStats into a uuid, a name and one combined result list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.Collector.Nutanix.Models
{
	public class Stats
	{
		public Stats() { }

		public Stats(InnerStats innerStats)
		{
			OriginUuid = innerStats.OriginUuid;
			OriginName = innerStats.OriginName;
			// Union keeps the first list's order and then appends the items of the second list
			// that are not already present.
			StatsResult.AddRange(innerStats.StatsSpecificResponses.Union(innerStats.Stats_Specific_Responses));
		}

		public string OriginUuid { get; set; }

		public string OriginName { get; set; }

		public List<JObject> StatsResult { get; set; } = new List<JObject>();
	}
}
