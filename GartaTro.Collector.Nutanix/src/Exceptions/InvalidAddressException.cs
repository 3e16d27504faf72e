/*
 * Exception type for invalid address failures, built like the other collector exceptions. Chained
 * Add calls collect context in Data, and ToString appends that dictionary as JSON so the context
 * shows up wherever the exception is printed.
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
    /// An exception class for invalid address failures. Use the "Add*" methods to append additional information to a 
    /// <see cref="InvalidAddressException"/> instance
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class InvalidAddressException : Exception
    {
        public InvalidAddressException()
        {
        }

        public InvalidAddressException(string message)
            : base(message)
        {
        }

        public InvalidAddressException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that goes with the Serializable attribute. No state of its
        /// own is restored.
        /// </summary>
        protected InvalidAddressException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Returns the same instance for chaining. Data.Add rejects a key that is already present
        /// with ArgumentException.
        /// </summary>
        public InvalidAddressException AddData(object key, object value)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(value, nameof(value));

            Data.Add(key, value);

            return this;
        }

        public InvalidAddressException AddResourceType(ResourceType resourceType)
        {
            Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));

            // Uses the fixed key resourceType from nameof, so adding a resource type twice to one
            // instance throws.
            Data.Add(nameof(resourceType), resourceType.ToString());

            return this;
        }

        /// <summary>
        /// Data is serialized with Json.NET and appended on its own line.
        /// </summary>
        public override string ToString() => base.ToString() + Environment.NewLine + JsonConvert.SerializeObject(Data);
    }
}
