/*
 * Log entry severity. None is 0, Info 1 and Error 2.
 */
namespace SeltaRio.Utility.Enums
{
    public enum LogSeverity
    {
        None,
        Info,
        Error
    }
}
