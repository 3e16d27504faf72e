/*
 * Signals a failure to reach or talk to the SSH host and carries a short code in Error, which
 * defaults to "ConnectionFailed". SshClientHelper passes "TimeOut" through the three-argument
 * constructor for socket timeouts.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace GartaTro.AssetType.NetApp.Exceptions
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class NetAppConnectionException : Exception
    {
        public string Error { get; private set; }
        private string ConnectionFailed = "ConnectionFailed";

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

        /// <summary>
        /// This is the only constructor that sets a custom code, and a null error leaves Error
        /// null.
        /// </summary>
        public NetAppConnectionException(string error, string message, Exception innerException) : base(message, innerException)
        {
            Error = error;
        }

        protected NetAppConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Restores the code written by GetObjectData and falls back to the default when the
            // stored value is null.
            Error = info.GetString("Error") ?? ConnectionFailed;
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Error", Error);
        }
    }
}
