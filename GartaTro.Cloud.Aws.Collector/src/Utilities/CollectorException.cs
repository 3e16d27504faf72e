/*
 * Carries collector failures along with extra context kept in the exception's Data dictionary. The
 * chaining Add methods fill that dictionary, and ToString appends it as JSON after the usual
 * exception text.
 */
using System;
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace GartaTro.Cloud.Aws.Collector.Utilities
{
	[Serializable]
    public class CollectorException : Exception
    {
        public CollectorException()
        {
        }

        public CollectorException(string message) : base(message)
        {
        }

        public CollectorException(string message, Exception innerException) : base(message, innerException)
        {
        }

		/// <summary>
		/// Rebuilds a [Serializable] exception from its serialized state.
		/// </summary>
		protected CollectorException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
		{
		}

        /// <summary>
        /// Returns this so several calls can be chained on a new exception before it is thrown.
        /// Adding a key that is already present makes Data.Add throw, and AddRegion or
        /// AddResourceGroup called twice does the same.
        /// </summary>
        public CollectorException AddData(object key, object value)
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
            Guard.ArgumentIsNotNull(value, nameof(value));

            Data.Add(key, value);

            return this;
        }

        public CollectorException AddRegion(string region)
        {
            Guard.ArgumentIsNotNull(region, nameof(region));

            Data.Add("region", region);

            return this;
        }

        public CollectorException AddResourceGroup(ResourceGroup resourceGroup)
        {
            Guard.ArgumentIsNotNull(resourceGroup, nameof(resourceGroup));

            // Stores the group's ToString text instead of the object, so the JSON in ToString
            // shows that text.
            Data.Add("resourceGroup", resourceGroup.ToString());

            return this;
        }

        public override string ToString()
        {
            return $"{base.ToString()}{Environment.NewLine}{JsonConvert.SerializeObject(Data)}";
        }
    }
}
