/*
 * String helpers: the plain text of a SecureString, text an XML report can hold, the first GUID in
 * a text, and a prefix test (optionally in the form WMI gives instance names). CryptoFactory imports
 * them statically; ApplicationModel, ServerModel, InventoryReportModel and NetworkAdapterModel call
 * them.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;

namespace GartaTro.SyvoVel.Infrastructure.ExtensionMethods
{
    public static class StringExtensions
    {
        private static readonly Regex GuidPattern = new Regex("[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}");

        /// <summary>
        /// The plain text of a SecureString (null for null).
        /// </summary>
        public static string UnSecure(this SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            IntPtr unmanaged = IntPtr.Zero;
            try
            {
                unmanaged = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(unmanaged);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanaged);
            }
        }

        /// <summary>
        /// The text without characters an XML report cannot hold, trimmed.
        /// </summary>
        public static string Sanitize(this string value)
        {
            return value == null ? null : new string(value.Where(XmlConvert.IsXmlChar).ToArray()).Trim();
        }

        /// <summary>
        /// The first GUID in the text (e.g. the volume id of "\\?\Volume{5e6f...}\"), or an empty
        /// string when there is none.
        /// </summary>
        public static string ExtractGuidFromString(this string value)
        {
            return value == null ? string.Empty : GuidPattern.Match(value).Value;
        }

        /// <summary>
        /// True when value starts with prefix (false when either is null). With asWmiInstanceName
        /// both are first written the way WMI performance counters name instances: "(" as "[",
        /// ")" as "]", and "#", "/" and "\" as "_".
        /// </summary>
        public static bool BeginsWith(this string value, string prefix, StringComparison comparisonType, bool asWmiInstanceName)
        {
            if (value == null || prefix == null)
            {
                return false;
            }

            return asWmiInstanceName
                ? ToWmiInstanceName(value).StartsWith(ToWmiInstanceName(prefix), comparisonType)
                : value.StartsWith(prefix, comparisonType);
        }

        private static string ToWmiInstanceName(string name)
        {
            return name.Replace('(', '[').Replace(')', ']').Replace('#', '_').Replace('/', '_').Replace('\\', '_');
        }
    }
}
