/*
 * Declares a class-level attribute that tags an adaptor type with its id, display name,
 * description, flags, optional category id and a JSON contract, all fixed when the attribute is
 * constructed.
 */
using System;
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Common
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
            // A null contract becomes an empty JObject, while malformed JSON makes JObject.Parse
            // throw when the attribute is instantiated, which is when it is read through
            // reflection.
            Contract = jsonContracts != null ? JObject.Parse(jsonContracts) : new JObject();
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; }
        public string CategoryId { get; }
        public AdaptorFlag Flags { get; }
        public JObject Contract { get; }
    }
}
