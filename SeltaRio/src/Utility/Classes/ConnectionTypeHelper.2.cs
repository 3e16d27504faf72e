/*
 * Singleton helper for ConnectionType that sorts connection types into those that target several
 * systems and those that may go on past errors.
 */
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.Utility.Classes
{
	public sealed class ConnectionTypeHelper : EnumHelper<ConnectionTypeHelper, ConnectionType>
	{
		private ConnectionTypeHelper() : base("Connection Type") { }
		public bool IsMultiTarget(ConnectionType value)
		{
			switch (value)
			{
				case ConnectionType.SCVMULTI:
				case ConnectionType.VXRAILSERVERCLIENT:
				case ConnectionType.IMPORT_POWERMAX_VAA:
				case ConnectionType.CollectVolumes:
				case ConnectionType.PowerMaxList:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Overlaps IsMultiTarget only on SCVMULTI and VXRAILSERVERCLIENT; IMPORT_SERVER_LIST may
		/// ignore errors without counting as multi-target.
		/// </summary>
		public bool CanIgnoreErrors(ConnectionType value)
		{
			return value == ConnectionType.SCVMULTI ||
				value == ConnectionType.VXRAILSERVERCLIENT ||
				value == ConnectionType.IMPORT_SERVER_LIST;
		}
	}

}
