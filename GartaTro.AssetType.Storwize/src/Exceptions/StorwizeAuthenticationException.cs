/*
 * Exception for a failed SSH login. Every constructor sets Error to AuthenticationFailed, so
 * callers can tell a login failure from other connection errors by this code alone.
 */
using System;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.Storwize.Exceptions
{
    [global::System.Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class StorwizeAuthenticationException :  Exception
    {
        /// <summary>
        /// The setter is protected, so only this class and subclasses can change the code after
        /// construction.
        /// </summary>
        public StorwizeConnectionError Error { get; protected set; }

        public StorwizeAuthenticationException()
        {
            Error = StorwizeConnectionError.AuthenticationFailed;
        }

        public StorwizeAuthenticationException(string message) 
            : base(message)
        {
            Error = StorwizeConnectionError.AuthenticationFailed;
        }

        public StorwizeAuthenticationException(string message, Exception innerException) 
            : base(message, innerException)
        {
            Error = StorwizeConnectionError.AuthenticationFailed;
        }

        protected StorwizeAuthenticationException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
            Error = StorwizeConnectionError.AuthenticationFailed;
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
