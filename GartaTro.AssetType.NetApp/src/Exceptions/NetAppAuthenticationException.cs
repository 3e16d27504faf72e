/*
 * Signals that SSH login failed. Every constructor, including the deserialization one, sets Error
 * to "AuthenticationFailed", and serialization writes Error alongside the base exception data.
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
        /// The protected setter lets subclasses report a different code.
        /// </summary>
        public string Error { get; protected set; }
        private string AuthenticationFailed = "AuthenticationFailed";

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

        /// <summary>
        /// Ignores any stored Error value and resets Error to the fixed code.
        /// </summary>
        protected NetAppAuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Error = AuthenticationFailed;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Error", Error);
        }
    }
}
