/*
 * Classifies connection types for the collector UI. It answers whether a type addresses several
 * targets and whether errors on some targets may be skipped, using a plain switch over the enum
 * for each check.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Classes
{
    public sealed class ConnectionTypeHelper : EnumHelper<ConnectionTypeHelper, ConnectionType>
    {
        /// <summary>
        /// The constructor is private, so the helper cannot be created with new from outside this
        /// class.
        /// </summary>
        private ConnectionTypeHelper() : base("Connection Type")
        {
        }

        public bool IsMultiTarget(ConnectionType value)
        {
            switch (value)
            {
                case ConnectionType.IMPORT_SERVER_LIST:
                case ConnectionType.CSV:
                case ConnectionType.IPRANGE:
                case ConnectionType.IPLIST:
                case ConnectionType.EXCEL:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only three multi-target types qualify here; CSV and EXCEL are multi-target but return
        /// false.
        /// </summary>
        public bool CanIgnoreErrors(ConnectionType value)
        {
            switch (value)
            {
                case ConnectionType.IPRANGE:
                case ConnectionType.IPLIST:
                case ConnectionType.IMPORT_SERVER_LIST:
                    return true;
                default:
                    return false;
            }
        }
    }
}
