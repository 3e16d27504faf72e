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
		/// Only the four-argument constructor sets a code other than ConnectionFailed.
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
		/// This sets ConnectionFailed and does not read the stored "Error" entry, so any other code
		/// is not restored.
		/// </summary>
		protected RapidDiscoverySshConnectionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Error = ConnectionError.ConnectionFailed;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Error", Error);
		}
	}
}
