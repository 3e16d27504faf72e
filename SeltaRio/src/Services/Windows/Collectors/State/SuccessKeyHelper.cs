/*
 * Maps a SuccessKey to a string. Only ExcelPath has one; every other value gives an empty string.
 */
using SeltaRio.Services.Windows.Collectors.State;

namespace SeltaRio.Services.Windows.Collectors.State
{
    public static class SuccessKeyHelper
    {
        public static string GetKeyString(SuccessKey key)
        {
            switch (key)
            {
                case SuccessKey.ExcelPath: return "ExcelGeneratedPath";
                default: return string.Empty;
            }
        }
    }
}
