using System.Linq;

namespace SeltaRio.Utility.Enums
{
	public sealed class ErrorCodesHelper : EnumHelper<ErrorCodesHelper, ErrorCodes>
	{
		private ErrorCodesHelper() : base("Error Codes") { }

		/// <summary>
		/// Tries to parse the specified value to a known ErrorCode
		/// </summary>
		/// <param name="value">The value to parse</param>
		/// <param name="parsed">The resulting parse - if applicable</param>
		/// <returns>TRUE if we can parse the value into a valid ErrorCode</returns>
		public bool TryParse(int value, out ErrorCodes parsed)
		{
			var success = false;
			var result = ErrorCodes.None;

			// Only NetApp is decoded. For any other collection type the method returns false with
			// None.
			switch(AppRunner.Settings.CurrentCollectionType)
			{
				case CollectionType.NetApp:
					success = ParseNetApp(value, out result);
					break;
			}

			parsed = result;

			return success;
		}

		/// <summary>
		/// Tries to parse the specified value to a known NetApp ErrorCode
		/// </summary>
		/// <param name="value">The value to parse</param>
		/// <param name="parsed">The resulting parse - if applicable</param>
		/// <returns>TRUE if we can parse the value into a valid NetApp ErrorCode</returns>
		private bool ParseNetApp(int value, out ErrorCodes parsed)
		{
			// Only codes numbered 2000 to 2999 are considered. The code equal to the value wins.
			foreach(var code in GetValues().Where(w => (int)w >= 2000 && (int)w <= 2999))
			{
				if (value == (int)code)
				{
					parsed = code;
					return true;
				}
			}

			parsed = ErrorCodes.None;
			return false;
		}
	}
}
