/*
 * Carries one origin's uuid and name plus two lists of raw JSON stats results. Stats merges both
 * lists into one, and both start empty.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GartaTro.Collector.Nutanix.Models
{
	public class InnerStats
	{
		public string OriginUuid { get; set; }

		public string OriginName { get; set; }

		public List<JObject> StatsSpecificResponses { get; set; } = new List<JObject>();

		public List<JObject> Stats_Specific_Responses { get; set; } = new List<JObject>();
	}
}
