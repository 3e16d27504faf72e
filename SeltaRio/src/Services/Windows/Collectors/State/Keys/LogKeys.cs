/*
 * The const key under which a saved log level is kept.
 */
namespace SeltaRio.Services.Windows.Collectors.State.Keys
{
    public static class LogKeys
    {
        public const string SavedLogLevel = "SavedLogLevel";
    }
}
