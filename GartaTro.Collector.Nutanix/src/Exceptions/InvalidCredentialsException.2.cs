/*
 * Exception type for rejected credentials that holds extra diagnostic entries. Callers attach
 * entries with the chaining Add methods, which write into Data, and ToString renders those entries
 * as JSON below the base text.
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
	public class InvalidCredentialsException : Exception
	{
		public InvalidCredentialsException()
		// ReSharper disable once EmptyConstructor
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

		protected InvalidCredentialsException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}

		/// <summary>
		/// Null keys and values are refused by Guard before anything is stored. Because Data.Add
		/// does not replace existing entries, repeating a key throws.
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

			Data.Add("resourceType", resourceType.ToString());

			return this;
		}

		/// <summary>
		/// Example: after AddData("host", "a"), the final line reads {"host":"a"}.
		/// </summary>
		public override string ToString()
		{
			return $"{base.ToString()}{Environment.NewLine}{JsonConvert.SerializeObject(Data)}";
		}
	}
}
