/*
 * Lists log severities None, Info and Error, with None at zero.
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
