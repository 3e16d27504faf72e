/*
 * Holds one constant string key, used for the saved log level.
 */
namespace SeltaRio.Services.Windows.Collectors.State.Keys
{
    public static class LogKeys
    {
        public const string SavedLogLevel = "SavedLogLevel";
    }
}
