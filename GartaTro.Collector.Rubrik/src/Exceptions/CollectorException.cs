/*
 * Written for this build from its callers (CollectorBase.HandleException), after the same class in
 * the Cohesity and Nutanix collector libraries: a collection failure that carries its resource type
 * in Data, which ToString appends as JSON.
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
