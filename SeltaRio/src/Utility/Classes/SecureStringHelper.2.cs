/*
 * Copies each character of the plain string, in order, into a new writable SecureString; null
 * input throws.
 */
using System.Linq;
using System.Security;

namespace SeltaRio.Utility.Classes
{
	public static class SecureStringHelper
	{
		public static SecureString GetSecureString(string plainText)
		{
			SecureString sec = new SecureString();
			plainText.ToCharArray().ToList().ForEach(c =>
			{
				sec.AppendChar(c);
			});
			return sec;
		}
	}
}
