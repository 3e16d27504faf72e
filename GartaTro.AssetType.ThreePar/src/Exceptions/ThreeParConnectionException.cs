/*
 * Exception for SSH connection failures that carries a ThreeParConnectionError code. Most
 * constructors set ConnectionFailed, and one lets the caller choose the code.
 */
using System;
using System.Runtime.Serialization;

namespace GartaTro.AssetType.ThreePar.Exceptions
{
    [global::System.Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ThreeParConnectionException : Exception
    {
        /// <summary>
        /// The setter is private, so the code is fixed once a constructor has run.
        /// </summary>
        public ThreeParConnectionError Error { get; private set; }

        public ThreeParConnectionException()
        {
            Error = ThreeParConnectionError.ConnectionFailed;
        }

        public ThreeParConnectionException(string message) 
            : base(message)
        {
            Error = ThreeParConnectionError.ConnectionFailed;
        }

        public ThreeParConnectionException(string message, Exception innerException) 
            : base(message, innerException)
        {
            Error = ThreeParConnectionError.ConnectionFailed;
        }

        /// <summary>
        /// The only constructor that takes the code from the caller, for example TimeOut or
        /// InvalidTarget instead of ConnectionFailed.
        /// </summary>
        public ThreeParConnectionException(ThreeParConnectionError error, string message, Exception innerException) 
            : base(message, innerException)
        {
            Error = error;
        }
    
        protected ThreeParConnectionException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
             Error = (ThreeParConnectionError)info.GetValue("Error", typeof(ThreeParConnectionError));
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
