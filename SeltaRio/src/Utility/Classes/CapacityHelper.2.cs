using System;

namespace SeltaRio.Utility.Classes
{
	/// <summary>
	/// This class is used to show a logical readable Representation of Capacity
	/// </summary>
	public static class CapacityHelper
	{
		/// <summary>
		/// This method shows the readable language for
		/// the capacity of the specified values
		/// This is used against long values
		/// </summary>
		/// <param name="bytes">The number of bytes as a long</param>
		/// <param name="logBase">
		/// The logarithm base. This is a constant, but can change depending
		/// on the desired results (1,000 or 1,024)
		/// </param>
		/// <param name="decimalPlaces">
		/// The amount of decimal places to display (Defaults to 1)
		/// </param>
		/// <returns>The formatted string with the proper suffix</returns>
		public static string GetFriendlyCapacity(long bytes, int logBase = 1024, int decimalPlaces = 1)
		{
			// The cast to ulong reinterprets a negative value as a very large number.
			return GetFriendlyCapacity((ulong)bytes, logBase, decimalPlaces);
		}

		/// <summary>
		/// This method shows the readable language for
		/// the capacity of the specified values
		/// This is used against ulong values
		/// </summary>
		/// <param name="bytes">The number of bytes as a ulong</param>
		/// <param name="logBase">
		/// The logarithm base. This is a constant, but can change depending
		/// on the desired results (1,000 or 1,024)
		/// </param>
		/// <param name="decimalPlaces">
		/// The amount of decimal places to display (Defaults to 1)
		/// </param>
		/// <returns>The formatted string with the proper suffix</returns>
		public static string GetFriendlyCapacity(ulong bytes, int logBase = 1024, int decimalPlaces = 1)
		{
			// Zero is handled first because Math.Log(0) is negative infinity and would not give a
			// usable power.
			if (bytes == 0)
			{
				return "0.0 Byte";
			}

			// Truncation picks the largest whole unit. For example, 1,572,864 bytes with base 1024
			// gives power 2 and size 1.5, which prints as "1.5 MiB".
			var power = (int)Math.Log(bytes, logBase);
			var adjustedSize = bytes / Math.Pow(logBase, power);
			var label = string.Empty;

			// The labels are binary units even when logBase is 1000, so base 1000 output still
			// reads KiB, MiB and so on.
			switch (power)
			{
				case 0: label = "Byte"; break;
				case 1: label = "KiB"; break;
				case 2: label = "MiB"; break;
				case 3: label = "GiB"; break;
				case 4: label = "TiB"; break;
				case 5: label = "PiB"; break;
				case 6: label = "EiB"; break;
				case 7: label = "ZiB"; break;
				case 8: label = "YiB"; break;
			}

			// The inner format builds the pattern, for example "{0:N1} {1}" for one decimal place.
			// N also inserts group separators for the current culture.
			return string.Format(string.Format("{{0:N{0}}} {{1}}", decimalPlaces), adjustedSize, label);
		}
	}
}
