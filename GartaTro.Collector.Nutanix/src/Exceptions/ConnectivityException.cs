/*
 * Exception type for connectivity failures that follows the same context pattern as the other
 * collector exceptions. Chained Add calls fill Data, and ToString appends Data serialized with
 * Json.NET.
 */
using GartaTro.Collector.Nutanix.Utilities;
using GartaTro.Collector.Nutanix.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace GartaTro.Collector.Nutanix.Exceptions
{
    /// <summary>
    /// An exception class for connectivity failures. Use the "Add*" methods to append additional information to a 
    /// <see cref="ConnectivityException"/> instance
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class ConnectivityException : Exception
    {
        public ConnectivityException()
        {
        }

        public ConnectivityException(string message)
            : base(message)
        {
        }

        public ConnectivityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that goes with the Serializable attribute. It passes
        /// everything to the base constructor.
        /// </summary>
        protected ConnectivityException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Returns this so calls can be chained. A key already in Data makes Data.Add throw
        /// ArgumentException.
        /// </summary>
        public ConnectivityException AddData(object key, object value)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(value, nameof(value));

            Data.Add(key, value);

            return this;
        }

        public ConnectivityException AddResourceType(ResourceType resourceType)
        {
            Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));

            // The key is the string resourceType and the value is the ToString text of the
            // resource type, so a second call on the same instance throws.
            Data.Add(nameof(resourceType), resourceType.ToString());

            return this;
        }

        /// <summary>
        /// The JSON of Data goes on a new line after the standard message, type and stack-trace
        /// text.
        /// </summary>
        public override string ToString() => base.ToString() + Environment.NewLine + JsonConvert.SerializeObject(Data);
    }
}
