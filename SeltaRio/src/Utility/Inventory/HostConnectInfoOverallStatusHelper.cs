/*
 * Maps an enum name to its capitalised display label, such as "green" to "Green"; text that does
 * not parse, or parses to an unlisted value, yields an empty string.
 */
namespace SeltaRio.Utility.Inventory
{
	public static class HostConnectInfoOverallStatusHelper
    {
		public static string ConvertHostConnectInfoOverallStatus(string value)
        {
			var level = HostConnectInfoOverallStatus.gray;
			// This TryParse overload is case-sensitive.
			if (System.Enum.TryParse(value, out level))
            {
				switch(level)
                {
					case HostConnectInfoOverallStatus.gray:
						return "Gray";
					case HostConnectInfoOverallStatus.green:
						return "Green";
					case HostConnectInfoOverallStatus.red:
						return "Red";
					case HostConnectInfoOverallStatus.yellow:
						return "Yellow";
					default:
						break;
				}
			}
			return string.Empty;
        }
    }
}
