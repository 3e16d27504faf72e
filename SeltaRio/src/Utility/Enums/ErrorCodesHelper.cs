/*
 * Singleton enum helper for ErrorCodes that can also map an integer to an ErrorCodes member when
 * the active collection type is NetApp.
 */
using System.Linq;

namespace SeltaRio.Utility.Enums
{
    public sealed class ErrorCodesHelper : EnumHelper<ErrorCodesHelper, ErrorCodes>
    {
        private ErrorCodesHelper() : base("Error Codes")
        {
        }

        public bool TryParse(int value, out ErrorCodes parsed)
        {
            bool succeeded = false;
            var errorCode = ErrorCodes.None;
            // For any other collection type the result is false with ErrorCodes.None, whatever the
            // value.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.NetApp)
            {
                succeeded = ParseNetApp(value, out errorCode);
            }
            else
            {
                parsed = ErrorCodes.None;
            }
            parsed = errorCode;
            return succeeded;
        }

        /// <summary>
        /// Parse the error code for NetApp
        /// </summary>
        private bool ParseNetApp(int value, out ErrorCodes parsed)
        {
            // Checks the defined codes from 2000 to 2999 in ascending order and returns the one
            // equal to value.
            foreach (var code in GetValues().Where(w => (int)w >= 2000 && (int)w <= 2999))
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
