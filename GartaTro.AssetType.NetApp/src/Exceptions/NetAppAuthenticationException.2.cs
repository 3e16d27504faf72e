/*
 * Signals an SSH authentication failure and carries a fixed Error code next to the message;
 * SshClientHelper raises it, and RunCommand rethrows it without retrying.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.NetApp.Exceptions
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class NetAppAuthenticationException : Exception
    {
        /// <summary>
        /// Every constructor, including the deserializing one, sets this to "AuthenticationFailed".
        /// </summary>
        public string Error { get; protected set; }
        string AuthenticationFailed = "AuthenticationFailed";
        public NetAppAuthenticationException()
        {
            Error = AuthenticationFailed;
        }

        public NetAppAuthenticationException(string message) : base(message)
        {
            Error = AuthenticationFailed;
        }

        public NetAppAuthenticationException(string message, Exception innerException) : base(message, innerException)
        {
            Error = AuthenticationFailed;
        }

        // Without this constructor, deserialization will fail
        protected NetAppAuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Error = AuthenticationFailed;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Writes the code under the "Error" key in addition to the base exception data.
            info.AddValue("Error", Error);
        }
    }
}
