/*
 * Exception that carries a ConnectionError code for SSH connection failures. Constructors not
 * given a code default it to ConnectionFailed. The code survives serialization because
 * GetObjectData writes it under the same "Error" key that the protected constructor reads back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.Ssh.Exceptions
{
	[Serializable]
	[ExcludeFromCodeCoverage]
	public class RapidDiscoverySshConnectionException : Exception
	{
		/// <summary>
		/// Only the constructor taking a ConnectionError and deserialization set a code other than ConnectionFailed.
		/// </summary>
		public ConnectionError Error { get; private set; }

		public RapidDiscoverySshConnectionException()
		{
			Error = ConnectionError.ConnectionFailed;
		}


		public RapidDiscoverySshConnectionException(string message)
			: base(message)
		{
			Error = ConnectionError.ConnectionFailed;
		}

		public RapidDiscoverySshConnectionException(string message, Exception innerException)
			: base(message, innerException)
		{
			Error = ConnectionError.ConnectionFailed;
		}

		public RapidDiscoverySshConnectionException(ConnectionError error, string message, Exception innerException)
			: base(message, innerException)
		{
			Error = error;
		}

		/// <summary>
		/// This restores the code from the stored "Error" entry.
		/// </summary>
		protected RapidDiscoverySshConnectionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Error = (ConnectionError)info.GetValue("Error", typeof(ConnectionError));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base call stores the message, inner exception and other Exception state before
			// the code is added.
			base.GetObjectData(info, context);
			// This key must match the string read in the deserialization constructor; renaming
			// only one breaks the round trip.
			info.AddValue("Error", Error);
		}
	}
}
