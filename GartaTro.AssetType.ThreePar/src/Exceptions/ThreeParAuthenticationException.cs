/*
 * Exception for a failed SSH login. Every constructor sets Error to AuthenticationFailed, so
 * callers can tell a login failure from other connection errors by this code alone.
 */
using System;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.ThreePar.Exceptions
{
    [global::System.Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ThreeParAuthenticationException :  Exception
    {
        /// <summary>
        /// The setter is protected, so only this class and subclasses can change the code after
        /// construction.
        /// </summary>
        public ThreeParConnectionError Error { get; protected set; }

        public ThreeParAuthenticationException()
        {
            Error = ThreeParConnectionError.AuthenticationFailed;
        }

        public ThreeParAuthenticationException(string message) 
            : base(message)
        {
            Error = ThreeParConnectionError.AuthenticationFailed;
        }

        public ThreeParAuthenticationException(string message, Exception innerException) 
            : base(message, innerException)
        {
            Error = ThreeParConnectionError.AuthenticationFailed;
        }

        protected ThreeParAuthenticationException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
            Error = ThreeParConnectionError.AuthenticationFailed;
        }

        /// <summary>
        /// Writes the base exception data first, then adds Error under the key "Error".
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Error", Error);
        }
    }
}
