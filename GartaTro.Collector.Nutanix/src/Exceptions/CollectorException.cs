/*
 * Exception for general collection failures that carries extra context in the inherited Data
 * dictionary. ToString prints that context as JSON after the usual text. The Add methods return
 * the same instance, so calls can be chained where it is built.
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
    /// A catch all exception class for collection failures. Use the "Add*" methods to append additional information to a 
    /// <see cref="CollectorException"/> instance
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class CollectorException : Exception
    {
        public CollectorException()
        {
        }

        public CollectorException(string message)
            : base(message)
        {
        }

        public CollectorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that goes with the Serializable attribute. It adds no state
        /// of its own beyond what the base restores.
        /// </summary>
        protected CollectorException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Data.Add throws ArgumentException when the key is already present, so each key can be
        /// added only once per instance.
        /// </summary>
        public CollectorException AddData(object key, object value)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(value, nameof(value));

            Data.Add(key, value);

            return this;
        }

        public CollectorException AddResourceType(ResourceType resourceType)
        {
            Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));

            // Stored under the literal key resourceType taken from nameof, so calling this twice
            // on one instance throws.
            Data.Add(nameof(resourceType), resourceType.ToString());

            return this;
        }

        public override string ToString() => base.ToString() + Environment.NewLine + JsonConvert.SerializeObject(Data);
    }
}
