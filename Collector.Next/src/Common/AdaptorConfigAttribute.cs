/*
 * Class attribute holding an adaptor's id, name, description, category, flags and JSON contract,
 * all fixed at construction; a missing contract string yields an empty JObject.
 */
using Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;

namespace Collector.Next.Common
{
	[AttributeUsage(AttributeTargets.Class)]
	public class AdaptorConfigAttribute : Attribute
	{
		public AdaptorConfigAttribute(string id, string name, string description, AdaptorFlag flags = AdaptorFlag.Default, string categoryIdId = null, string jsonContracts = null)
		{
			Id = id;
			Name = name;
			Description = description;
			Flags = flags;
			CategoryId = categoryIdId;
			// Invalid JSON throws when the attribute is instantiated, for example when it is read
			// through reflection.
			Contract = jsonContracts != null ? JObject.Parse(jsonContracts) : new JObject();
		}

		public String Id { get; }
		public String Name { get; }
		public string Description { get; }
		public String CategoryId { get; }
		public AdaptorFlag Flags { get; }
		public JObject Contract { get; }
	}
}
