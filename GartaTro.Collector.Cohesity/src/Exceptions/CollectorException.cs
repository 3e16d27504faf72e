/*
 * Exception for collection failures that can record the resource type in Data and print that data
 * along with the usual text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class CollectorException : Exception
    {
        public CollectorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Returns the same instance so the call can be chained inside a throw. Data.Add throws on
        /// a duplicate key, so calling this twice on one exception fails.
        /// </summary>
        public CollectorException AddResourceType(string resourceType)
        {
            Utilities.Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));
            Data.Add("resourceType", resourceType.ToString());

            return this;
        }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            // Data is appended as JSON, for example {"resourceType":"Nodes"}.
            return base.ToString() + Environment.NewLine + Newtonsoft.Json.JsonConvert.SerializeObject(Data);
        }
    }
}
