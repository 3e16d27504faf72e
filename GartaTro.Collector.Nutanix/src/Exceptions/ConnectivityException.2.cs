/*
 * Exception type for connectivity failures with chainable context. AddData and AddResourceType
 * fill the inherited Data dictionary and return this, and ToString writes that dictionary as a
 * JSON line under the usual message and stack text.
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
	public class ConnectivityException : Exception
	{
		public ConnectivityException()
		// ReSharper disable once EmptyConstructor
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
		/// Serialization constructor, used when the exception is rebuilt from serialized data.
		/// </summary>
		protected ConnectivityException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}

		public ConnectivityException AddData(object key, object value)
		{
			Guard.ArgumentIsNotNull(key, nameof(key));
			Guard.ArgumentIsNotNull(value, nameof(value));

			Data.Add(key, value);

			return this;

		}

		/// <summary>
		/// The value is stored as text under the fixed "resourceType" key, so a second call on the
		/// same instance fails on the duplicate key.
		/// </summary>
		public ConnectivityException AddResourceType(ResourceType resourceType)
		{
			Guard.ArgumentIsNotNull(resourceType, nameof(resourceType));

			Data.Add("resourceType", resourceType.ToString());

			return this;
		}

		public override string ToString()
		{
			return $"{base.ToString()}{Environment.NewLine}{JsonConvert.SerializeObject(Data)}";
		}
	}
}
