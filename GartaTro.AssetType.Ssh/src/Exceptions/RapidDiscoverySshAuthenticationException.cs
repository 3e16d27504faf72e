/*
 * A serializable exception for failed SSH authentication. Each of its four constructors sets Error
 * to AuthenticationFailed, and GetObjectData adds Error after the base exception's fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.Ssh.Exceptions
{
	[Serializable]
	[ExcludeFromCodeCoverage]
	public class RapidDiscoverySshAuthenticationException : Exception
	{
		/// <summary>
		/// The protected setter lets derived exceptions change the category after the base
		/// constructor has set it.
		/// </summary>
		public ConnectionError Error { get; protected set; }

		public RapidDiscoverySshAuthenticationException()
		{
			Error = ConnectionError.AuthenticationFailed;
		}


		public RapidDiscoverySshAuthenticationException(string message)
			: base(message)
		{
			Error = ConnectionError.AuthenticationFailed;
		}

		public RapidDiscoverySshAuthenticationException(string message, Exception innerException)
			: base(message, innerException)
		{
			Error = ConnectionError.AuthenticationFailed;
		}

		protected RapidDiscoverySshAuthenticationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Error is set to AuthenticationFailed here, not read back from the stored "Error"
			// entry.
			Error = ConnectionError.AuthenticationFailed;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The value is stored under the key "Error".
			info.AddValue("Error", Error);
		}
	}
}
