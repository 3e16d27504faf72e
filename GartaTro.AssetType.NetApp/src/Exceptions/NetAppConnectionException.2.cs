/*
 * Signals a failed or lost SSH connection and carries an Error code; RunCommand treats it as a
 * reason to close the client and try again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.NetApp.Exceptions
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class NetAppConnectionException : Exception
    {
        /// <summary>
        /// Defaults to "ConnectionFailed"; only the three-argument constructor sets another code,
        /// such as "TimeOut" from SshClientHelper.
        /// </summary>
        public string Error { get; private set; }
        string ConnectionFailed = "ConnectionFailed";
        public NetAppConnectionException()
        {
            Error = ConnectionFailed;
        }

        public NetAppConnectionException(string message) : base(message)
        {
            Error = ConnectionFailed;
        }

        public NetAppConnectionException(string message, Exception innerException) : base(message, innerException)
        {
            Error = ConnectionFailed;
        }

        public NetAppConnectionException(string error, string message, Exception innerException) : base(message, innerException)
        {
            Error = error;
        }

        // Without this constructor, deserialization will fail
        protected NetAppConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Error = ConnectionFailed;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stores the code under "Error" next to the base exception data.
            info.AddValue("Error", Error);
        }
    }
}
