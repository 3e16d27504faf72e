/*
 * A collection failure that carries its resource type in Data, which ToString appends as JSON;
 * CollectorBase.HandleException makes it. It follows the class of the same name in the Cohesity
 * and Nutanix collector libraries.
 */
using GartaTro.Collector.Rubrik.Utilities;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class CollectorException : Exception
    {
        public CollectorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public CollectorException AddResourceType(ResourceType resourceType)
        {
            Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));
            Data.Add(nameof(resourceType), resourceType.ToString());

            return this;
        }

        public override string ToString() => base.ToString() + Environment.NewLine + JsonConvert.SerializeObject(Data);
    }
}
