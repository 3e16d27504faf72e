/*
 * Copies plain text into a SecureString one character at a time.
 */
using System.Linq;
using System.Security;

namespace SeltaRio.Utility.Classes
{
    public static class SecureStringHelper
    {
        /// -------------------------------------------------------------------------------
        /// <summary> 
        /// Converts a given plaintext string into a SecureString 
        /// </summary> 
        /// <param name="plainText">The text to convert to a SecureString</param> 
        /// <returns>A SecureString representation of the given input</returns> 
        /// ----------------------------------------------------------------------------
        public static SecureString GetSecureString(string plainText)
        {
            SecureString sec = new SecureString();
            // Characters are appended in order, and a null plainText throws on ToCharArray. The
            // caller owns the returned SecureString, which is disposable.
            plainText.ToCharArray().ToList().ForEach(c => sec.AppendChar(c));
            return sec;
        }
    }
}
