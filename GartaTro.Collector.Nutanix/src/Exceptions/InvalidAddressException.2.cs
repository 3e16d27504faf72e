/*
 * Exception type for rejected addresses, enriched through chained calls. Entries go into the
 * inherited Data dictionary, and ToString appends them as JSON so they show up in logged text.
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
	public class InvalidAddressException : Exception
	{
		public InvalidAddressException()
		// ReSharper disable once EmptyConstructor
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

		protected InvalidAddressException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}

		/// <summary>
		/// Returning this lets a caller write new InvalidAddressException(msg).AddData(k,
		/// v).AddResourceType(t) in one throw expression. Adding a key a second time throws from
		/// Data.Add instead of overwriting the first value.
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

			Data.Add("resourceType", resourceType.ToString());

			return this;
		}

		/// <summary>
		/// The Data dictionary is serialized with Json.NET and placed on its own line after
		/// base.ToString().
		/// </summary>
		public override string ToString()
		{
			return $"{base.ToString()}{Environment.NewLine}{JsonConvert.SerializeObject(Data)}";
		}
	}
}
