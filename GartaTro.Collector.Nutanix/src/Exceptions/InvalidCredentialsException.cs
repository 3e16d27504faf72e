/*
 * Exception type for invalid credentials failures, shaped like the other collector exceptions.
 * Context is gathered in Data through chainable Add calls, and ToString appends that dictionary as
 * JSON after the normal message and stack trace.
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
    /// An exception class for invalid credentials failures. Use the "Add*" methods to append additional information to a 
    /// <see cref="InvalidCredentialsException"/> instance
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class InvalidCredentialsException : Exception
    {
        public InvalidCredentialsException()
        {
        }

        public InvalidCredentialsException(string message)
            : base(message)
        {
        }

        public InvalidCredentialsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor that goes with the Serializable attribute. It forwards to
        /// the base and restores nothing extra.
        /// </summary>
        protected InvalidCredentialsException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Both arguments are guarded first. A key already in Data makes Data.Add throw
        /// ArgumentException, so each key goes in once.
        /// </summary>
        public InvalidCredentialsException AddData(object key, object value)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(value, nameof(value));

            Data.Add(key, value);

            return this;
        }

        public InvalidCredentialsException AddResourceType(ResourceType resourceType)
        {
            Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));

            // The fixed key resourceType comes from nameof, so a second call on the same instance
            // fails on the duplicate key.
            Data.Add(nameof(resourceType), resourceType.ToString());

            return this;
        }

        /// <summary>
        /// Appends Data as JSON on a new line.
        /// </summary>
        public override string ToString() => base.ToString() + Environment.NewLine + JsonConvert.SerializeObject(Data);
    }
}
