/*
 * Exception for SSH connection failures that carries a StorwizeConnectionError code. Most
 * constructors set ConnectionFailed, and one lets the caller choose the code.
 */
using System;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.Storwize.Exceptions
{
    [global::System.Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class StorwizeConnectionException : Exception
    {
        /// <summary>
        /// The setter is private, so the code is fixed once a constructor has run.
        /// </summary>
        public StorwizeConnectionError Error { get; private set; }

        public StorwizeConnectionException()
        {
            Error = StorwizeConnectionError.ConnectionFailed;
        }

        public StorwizeConnectionException(string message) 
            : base(message)
        {
            Error = StorwizeConnectionError.ConnectionFailed;
        }

        public StorwizeConnectionException(string message, Exception innerException) 
            : base(message, innerException)
        {
            Error = StorwizeConnectionError.ConnectionFailed;
        }

        /// <summary>
        /// The only constructor that takes the code from the caller, for example TimeOut or
        /// InvalidTarget instead of ConnectionFailed.
        /// </summary>
        public StorwizeConnectionException(StorwizeConnectionError error, string message, Exception innerException) 
            : base(message, innerException)
        {
            Error = error;
        }
    
        protected StorwizeConnectionException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
             Error = (StorwizeConnectionError)info.GetValue("Error", typeof(StorwizeConnectionError));
        }

        /// <summary>
        /// Adds Error under the key "Error" after the base exception data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Error", Error);
        }
    }
}
