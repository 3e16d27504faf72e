/*
 * Exception that carries key/value context in its Data dictionary. The Add methods return the same
 * instance, so calls can be chained before throwing, and ToString prints that dictionary as JSON
 * after the standard exception text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using GartaTro.Collector.Nutanix.Utilities;
using Newtonsoft.Json;

namespace GartaTro.Collector.Nutanix.Exceptions
{
	[ExcludeFromCodeCoverage]
	[Serializable]
	public class CollectorException : Exception
	{
		public CollectorException()
		// ReSharper disable once EmptyConstructor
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

		protected CollectorException(SerializationInfo serializationInfo, StreamingContext streamingContext)
		    : base(serializationInfo, streamingContext)
		{
		}

		/// <summary>
		/// Both arguments are checked before Data.Add, which rejects a key that is already present,
		/// so each key can be stored only once per instance.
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

			Data.Add("resourceType", resourceType.ToString());

			return this;
		}

		/// <summary>
		/// When nothing was added, the JSON line is just "{}".
		/// </summary>
		public override string ToString()
		{
			return $"{base.ToString()}{Environment.NewLine}{JsonConvert.SerializeObject(Data)}";
		}
	}
}
